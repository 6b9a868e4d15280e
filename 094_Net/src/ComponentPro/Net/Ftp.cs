using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using ComponentPro.Security;
using System.Net.Sockets;
using System.Collections.Generic;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides methods and properties for transferring files using <see href="http://tools.ietf.org/html/rfc959">FTP (RFC 959)</see>, <see href="http://tools.ietf.org/html/rfc2228">FTP security extensions (RFC 2228)</see>, 
    /// <see href="http://tools.ietf.org/html/rfc2577">FTP security considerations (RFC 2577)</see>, and <see href="http://tools.ietf.org/html/rfc2389">Feature negotiation mechanism for the FTP (RFC 
    /// 2389)</see>. It can be easily used to upload or download files, directories, and a variety of binary or 
    /// text data types. It also provides methods to check if a file or directory exists, creates, 
    /// copies, moves, or deletes a file or directory in the specified FTP path, gains access to list and retrieve
    /// information about files and directories, sends autonomic commands to the FTP server, etc.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>File System.</b> Directories in FTP are often separated by <c>'/'</c> or <c>'\'</c>. However, custom FTP servers may also use other file separators.
    /// </para>
    /// <para>
    /// <b>Blocking Methods.</b> The blocking FTP methods will block the calling thread until an operation is complete. For “put” methods (upload
    /// files or directories, input a text or a stream), this is when the requested  data has been completely sent 
    /// to the server. For "get" methods (download files, directories, output text, or streams), this is when the 
    /// last data has been received from the server. For other method calls, such as Connect, Authenticate, 
    /// Disconnect, CreateDirectory,SendCommand, DeleteFile, RenameFile, etc., this is when the server has 
    /// responded to this request.
    /// </para>
    /// <para>
    /// <b>Error Handling.</b> The methods of this component throw exceptions to report errors and failures, 
    /// including communication and network operation failures, authentication failures, protocol errors, and 
    /// unexpected results. The <see cref="FtpException.Response">FtpException.Response</see> property provides the detailed information about the error,
    /// including the error code and error text from the server.
    /// </para>
    /// <para>
    /// <b>Authentication</b>. This class provides methods to authenticate the client with the server. The <see cref="Authenticate(object[])">Authenticate</see> may
    /// first perform SSL-TLS negotiation if the <see cref="SslConfig">SslConfig</see> object type is <see cref="ImplicitSslConfig">ImplicitSslConfig</see> or <see cref="ExplicitSslConfig">ExplicitSslConfig</see> and connection
    /// is not bound to SSL-TLS. This class also provides the SSL client certificate support. After SSL-TLS 
    /// negotiation is complete, it will then proceed to the authentication. The <see cref="SslClientSecurityChanged">SslClientSecurityChanged</see> method manually switches
    /// between the secure and normal modes. It is recommended that SSL-TLS and PROT P must be activated.
    /// </para>
    /// <para>
    /// SSL-TLS is a protocol its application to FTP is described in RFC 2228. There are two types of secure FTP. 
    /// First, clients can explicitly activate SSL-TLS security by sending the "AUTH" command, which is called 
    /// "Explicit" security. The "Explicit SSL-TLS" command must be sent before "USER" and "PASS" commands. 
    /// Secondly, a secure FTP server will not need a connection command and SSL-TLS negotiation is done after 
    /// the control connection is established, which is called "implicit" security. This component supports both 
    /// types of FTP security. 
    /// </para>
    /// <para>
    /// <b>Proxy.</b> The connection to an FTP server can be established directly or through a proxy server. 
    /// The supported proxy protocols include HTTP proxies, SOCKS Versions 4 and 5 proxies.
    /// </para>
    /// <para>
    /// <b>Wildcard Search Expressions.</b> This component supports wildcard search expressions in various 
    /// methods, such as the list directories, upload and download directories and other operations. Supported 
    /// wildcards are:
    /// </para>
    /// <list type="bullet">
    /// <item>An asterisk (*) — matches the string with 0 or more characters.</item>
    /// <item>A number sign or pound sign (#)— matches the string with exactly one numeric character.</item>
    /// <item>A question mark (?) — matches the string with exactly one of any character.</item>
    /// </list>
    /// <para>
    /// Square brackets may also be used and interpreted the same as for regular expressions. For example, a 
    /// condition of "a[1-5]*" results in files named "a1my_file.ext", "a2yourfile.htm" being candidates for a 
    /// match.
    /// </para>
    /// <para>
    /// A negation may be included by preceding it with an exclamation point. For example, a condition of 
    /// "a[!1-5]*" results in the file "abmyfile.ext" being a candidate for a match but not "a1yourfile.htm".
    /// </para>
    /// <para>
    /// <b>Transfer Mode and File Type.</b> FTP defines data transfer modes and file types. The <see cref="TransferMode">TransferMode</see> property 
    /// configures how the data is transferred, either using a new dedicated transfer connection or the 
    /// existing control connection. The <see cref="FileTransferType">FileTransferType</see> property configures how the data is formatted.
    /// </para>
    /// <para>
    /// <b>Server Types.</b> Different FTP servers may contain differences. This component automatically 
    /// detects the type of the current FTP server once necessary, and adjust the behaviors of this class 
    /// accordingly for a best compatibility. The server type detection is automatically enabled in <see cref="Authenticate">Authenticate</see> methods. However, in
    /// some cases, the Authenticate methods need to be ommited. This may be done by using non-secure connections
    /// together with anonymous logon. Or after the Authenticate is called, the user can assign a FTP server
    /// object with the same configuration. The FTP server type information will be copied to the latter server object
    /// once it is authenticated, and the latter server will no longer do the server type detection. This design
    /// allows the user to manage existing and logged-in FTP connections dynamically.
    /// </para>
    /// <para>
    /// <b>Transfer Statistics.</b> Once a transfer completes, the transfer statistics may be obtained through 
    /// the TransferStatistics property. The properties such as <see cref="CountProcessed">CountProcessed</see> and <see cref="CurrentItem">CurrentItem</see> can be used to query the current 
    /// progress when the transfer is in progress. In some cases, the component provides progress events, such 
    /// as CurrentFileProgress etc for transfers of multiple files. These may include FTP method calls such as 
    /// <see cref="UploadDirectoryAsync(string, string, ExtendedAsyncCompletedEventHandler{long}, object)">UploadDirectoryAsync</see> and <see cref="DownloadDirectoryAsync(string, string, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadDirectoryAsync</see>. 
    /// </para>
    /// <para>
    /// Besides
    /// this class, the methods offered by <see cref="FileTransfer">FileTransfer</see> and <see cref="Synchronizer">Synchronizer</see> also support this set of events, properties
    /// and methods about transfer statistics.
    /// </para>
    /// <para>
    /// <b>Standards.</b> The FTP-related RFCs (Request for Comments Documents) include:
    /// </para>
    /// <list type="definition">
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc959">RFC 959: File Transfer Protocol (FTP)</see></term>
    /// <description>The standard that defines FTP.</description>
    /// </item>
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc1635">RFC 1635: How to Use Anonymous FTP</see></term>
    /// <description>The updated standard with more detailed descriptions.</description>
    /// </item>
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc2228">RFC 2228: FTP Security Extensions</see></term>
    /// <description>Security extensions to the FTP standard.</description>
    /// </item>
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc2577">RFC 2577: FTP Security Considerations</see></term>
    /// <description>The FTP security extensions supported in FTP standards.</description>
    /// </item>
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc2389">RFC 2389: Feature Negotiation Mechanism for The File Transfer Protocol</see></term>
    /// <description>Client to perform file retrieval and storage functions with immediate
    /// transfer to or from a third FTP site without the data passing through the client on its way.</description>
    /// </item>
    /// <item>
    /// <term><see href="http://tools.ietf.org/html/rfc3659">RFC 3659: Extensions to FTP</see></term>
    /// <description>Negotiation of optional capabilities.</description>
    /// </item>
    /// </list>
    /// </remarks>
    /// <example>
    /// <para>
    /// The sample code below shows you how to upload and download files and directories between the 
    /// local machine and an FTP server, check if local and remote files or directories exist, create a subdirectory in the current FTP path, 
    /// and get a detailed list of all the contents in a specified FTP path.
    /// </para>
    /// <code lang="C#">
    /// using System;
    /// using System.Text;
    /// using ComponentPro.IO;
    /// using ComponentPro.Net;
    /// 
    /// class DemoApplication
    /// {
    ///     static void Main()
    ///     {
    ///         // Connects to FTP server anonymously.
    ///         Ftp ftpClient = new Ftp();
    ///         ftpClient.Connect("ftp.sample.example");
    ///         ftpClient.Authenticate("anonymous", "");
    ///
    ///         // Uploads a local directory to a new directory in the FTP path.
    ///         ftpClient.UploadDirectory("c:\\data\\myfolder", "mydata", true, -1, true);
    ///         // Uploads a local file to the FTP path.
    ///         ftpClient.UploadFile("c:\\myfile.txt", "", true);
    ///         // Checks remote file existence.
    ///         if (ftpClient.FileExists("mydata/mydata2/myremotefile.txt"))
    ///         {
    ///             // Deletes the remote file.
    ///             ftpClient.DeleteFile("mydata/mydata2/myremotefile.txt");
    ///         }
    ///
    ///	        // Creates a subdirectory in the current remote path.
    ///	        ftpClient.CreateDirectory("subdir");
    ///
    ///         // Downloads the contents in the FTP path to a directory on the local computer.
    ///         ftpClient.DownloadDirectory("", "c:\\data\\ftpmydata", "", true, -1, true);
    ///
    ///         // Lists the contents in the FTP path.
    ///         FileInfoCollection remoteInfos = ftpClient.ListDirectory("", "", ListDirFlags.LongestTree);
    /// 
    ///         foreach (FileInfoBase remoteInfo in remoteInfos)
    ///         {
    ///             if (remoteInfo is DirectoryInfoBase)
    ///                 Console.WriteLine("{0,15} {1,18:dd MMM, yyyy HH:mm} {2}", "Directory", remoteInfo.LastWriteTime, remoteInfo.Name);
    ///             else
    ///                 Console.WriteLine("{0,15:N} {1,18:dd MMM, yyyy HH:mm} {2}", ((FileInfo)(remoteInfo)).Length, remoteInfo.LastWriteTime, remoteInfo.Name);
    ///         }
    /// 
    ///         // Disconnects from the FTP server.
    ///         ftpClient.Disconnect();
    ///         Console.WriteLine("Press any key to exit ...");
    ///         Console.Read();
    ///     }
    /// }
    /// </code>
    /// </example>
    /// <seealso cref="FtpProxy" />
    /// <seealso cref="TransferMode" />
    /// <seealso cref="FileTransferType" />
    /// <seealso cref="FileTransfer" />
    /// <seealso cref="Synchronizer" />
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable
    {
        internal const string ClassName = "Ftp";

        RemoteFileSystemState state;

        ExtendedAsyncCompletedEventHandler<long> uploadFileCompleted;
        ExtendedAsyncCompletedEventHandler<long> downloadFileCompleted;
        ExtendedAsyncCompletedEventHandler<long> uploadStreamCompleted;
        ExtendedAsyncCompletedEventHandler<long> downloadStreamCompleted;
        ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> uploadDirectoryCompleted;
        ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> downloadDirectoryCompleted;
        SocketChannel passiveChannel;
        bool aborting;
        ExtendedAsyncCompletedEventHandler<long> appendFileCompleted;
        AsyncCompletedEventHandler authenticateCompleted;
        AsyncCompletedEventHandler disconnectCompleted;
        AsyncCompletedEventHandler abortCompleted;
        AsyncCompletedEventHandler changeDirectoryUpCompleted;
        ExtendedAsyncCompletedEventHandler<FtpResponse> sendCommandCompleted;
        AsyncCompletedEventHandler connectCompleted;
        ExtendedAsyncCompletedEventHandler<string> getSystemNameCompleted;
        ExtendedAsyncCompletedEventHandler<string> getChecksumCompleted;
        ExtendedAsyncCompletedEventHandler<FtpResponse> siteCompleted;
        AsyncCompletedEventHandler noopCompleted;
        AsyncCompletedEventHandler setFileTransferTypeCompleted;
        ExtendedAsyncCompletedEventHandler<string> getCurrentDirectoryCompleted;
        AsyncCompletedEventHandler clearCommandChannelCompleted;
        EventHandler<CommandResponseEventArgs> commandResponse;
        EventHandler<RemoteFileSystemStateChangedEventArgs> stateChanged;
        internal EventHandler<FtpListItemReceivedEventArgs> listItemReceived;
        EventHandler<CertificateReceivedEventArgs> certificateReceived;
        EventHandler<CertificateRequiredEventArgs> certificateRequired;
        EventHandler<RemoteFileSystemListProgressEventArgs> listDirectoryProgress;
        object[] connectionParameters;
        object[] authenticationParameters;
        FtpResponse lastResponse;
        /// <summary>
        /// Server type detection is on by default. The two flags below record whether detection has
        /// already run.
        /// </summary>
        bool autoDetectServerType = true;
        bool featuresRequested;
        bool utf8Enabled;
        string systemName;
        string welcomeMessage;
        bool serverTypeDetected;
        /// <summary>
        /// Upper bound used for a single response line.
        /// </summary>
        const int MaxResponseLineLength = 256;

        /// <summary>
        /// The default server port used in an FTP session secured with implicit SSL-TLS (990).
        /// </summary>
        public const int DefaultImplicitSslPort = 990;

        int sendBufferSize = 65536;
        int receiveBufferSize = 65536;
        AsyncCompletedEventHandler checkConnectionCompleted;
        ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> transferCompleted;
        string homeDirectory;
        static Dictionary<string, int> responseCodeTable;
        string currentDirectory;
        int abortTimeout = 3000;
        FtpProxy proxy;
        FtpTransferMode transferMode;
        int dataPort;
        string lastCommand;
        string lastReply;
        /// <summary>
        /// A working buffer of 65536 bytes, the same size as the default send and receive buffer
        /// sizes.
        /// </summary>
        byte[] buffer = new byte[65536];
        ResponseReader responseReader;
        bool authenticated;
        bool secured;
        SocketChannel controlChannel;
        bool controlChannelSecured;
        SocketChannel dataChannel;
        bool connected;
        ControlStream controlStream;
        SslSecurityMode securityMode;
        ListParser listParser;
        IPAddress activeModeIPAddress = IPAddress.None;
        PortRange activeModePorts = PortRange.Any;
        TransferWorker transferWorker;
        FtpTransferMode currentTransferMode;
        FileTransferType fileTransferType;
        int? dataConnectionTimeout;
        /// <summary>
        /// Optional protocol features that may be used by default. Clearing a flag keeps the client
        /// from using that feature even if the server supports it.
        /// </summary>
        FtpFeatures enabledFeatures = FtpFeatures.MachineProcessingList | FtpFeatures.ModifyFileModificationTime | FtpFeatures.PreTransferCommand | FtpFeatures.SetSecuredClientNegotiation | FtpFeatures.CrcChecksum | FtpFeatures.MD5Hash | FtpFeatures.SHA1Hash | FtpFeatures.ModeZlib | FtpFeatures.UTF8;
        Encoding encoding = Encoding.UTF8;
        string account;
        ISocketFactory socketFactory;
        int? sslHandshakeTimeout;
        long restartOffset;
        bool busy;
        int transferDelay;
        int maxDownloadSpeed;
        int maxUploadSpeed;
        int progressUpdateInterval;
        SslConfigBase sslConfig;
        bool verifyDataConnectionAddress = true;
        FtpProxy defaultProxy = new FtpProxy();
        ICryptoTransform compressTransform;
        bool compressionEnabled;
        CertificateValidator certificateValidator;
        bool closeNotifyEnabled = true;
        FtpServerType serverType;
        int listItemCount;
        TlsSession tlsSession;
        FtpConfig config;
        bool configLoaded;
        FtpFeatures serverFeatures;
        object syncRoot = new object();
        int timeout = 60000;
        ListingMode listingMode = ListingMode.Auto;
        int keepAliveInterval;
        TransferState transferState;
        bool transferAborted;
        ICryptoTransform decompressTransform;
        int dataChunkSize = 16384;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ftp"/> class.
        /// </summary>
        public Ftp()
        {
            // Initialization runs before the trace manager is assigned.
            Initialize();
            TraceListenerManager = XTrace.Default;
        }

        /// <summary>
        /// Sets the factory used to create the sockets of this client.
        /// </summary>
        /// <param name="factory">The socket factory.</param>
        public void SetSocketFactory(ISocketFactory factory)
        {
            // Called before the factory is replaced so that the sockets are not switched while an
            // operation is running.
            CheckBusy();
            socketFactory = factory;
            OnSocketFactoryChanged();
        }

        /// <summary>
        /// Returns a string that describes this client.
        /// </summary>
        /// <returns>A string containing the unique id and the thread id of this client.</returns>
        public override string ToString()
        {
            return string.Format("Ftp: {0}, Thread Id: {1}", UniqueId, ThreadId);
        }

        #region Client Properties

        /// <summary>
        /// Gets a value indicating whether the client is performing one of the blocking methods.
        /// </summary>
        /// <value>
        ///	A <see cref="bool">Boolean</see> value indicating whether the client is performing one of the blocking methods.
        /// </value>
        /// <seealso cref="RemoteFileSystemState" />
        /// <seealso cref="Busy" />
        public bool IsBusy
        {
            get
            {
                // Busy either while a blocking method has set busy, or whenever the state is
                // anything other than Ready, Idle or Unknown.
                return busy || (state != RemoteFileSystemState.Ready && state != RemoteFileSystemState.Idle
                    && state != RemoteFileSystemState.Disconnected);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the client is connected.
        /// </summary>
        /// <value>
        ///	A <see cref="bool">Boolean</see> value indicating whether the client is connected.
        /// </value>
        /// <seealso cref="IsAuthenticated" />
        public bool IsConnected
        {
            get { return connected; }
        }

        /// <summary>
        /// Gets a value indicating whether the client is authenticated.
        /// </summary>
        /// <value>
        ///	A <see cref="bool">Boolean</see> value indicating whether the client is authenticated.
        /// </value>
        /// <seealso cref="IsConnected" />
        public bool IsAuthenticated
        {
            get { return authenticated; }
        }

        /// <summary>
        /// The default server port used in an FTP session (21).
        /// </summary>
        /// <value>
        ///	An <see cref="int">int</see> value denoting the default server port used in an FTP session (21).
        /// </value>
        public const int DefaultPort = 21;

        int serverPort;

        /// <summary>
        /// The port of the current server.
        /// </summary>
        /// <value>
        ///	The <see cref="int">int</see> value of the port of the current server.
        /// </value>
        /// <remarks>
        /// This property reports the server port on which the client is currently connected. If it is 0,
        /// It means the client is not connected to a server. 
        /// </remarks>
        public int ServerPort
        {
            get { return serverPort; }
        }

        string userName;

        /// <summary>
        /// Gets the username that has been authenticated successfully.
        /// </summary>
        /// <value>
        ///	A <see cref="string">String</see> value denoting the user name that has been authenticated successfully.
        /// </value>
        public string UserName
        {
            get { return userName; }
        }

        string serverName;

        /// <summary>
        /// Gets the host name of the FTP server.
        /// </summary>
        /// <value>
        ///	A <see cref="string">String</see> value denoting the host name of the FTP server.
        /// </value>
        public string ServerName
        {
            get { return serverName; }
        }

        FileSystemFeatures features = FileSystemFeatures.FileSystemLifecycleEvents |
            FileSystemFeatures.TransferLifecycleEvents | FileSystemFeatures.MultiThreading |
            FileSystemFeatures.SmartReconnection | FileSystemFeatures.RequirePathNormalization;

        #endregion

        #region KeepAlive Event and Method

        /// <summary>
        /// Raised when the <see cref="KeepAlive">KeepAlive</see> or <see cref="KeepAliveAsync">KeepAliveAsync</see> operation is completed.
        /// </summary>
        public event AsyncCompletedEventHandler KeepAliveCompleted
        {
            // Delegate.Combine and Delegate.Remove accept a null field, so the first subscription
            // and the removal of the last one need no special case.
            add { keepAliveCompleted = (AsyncCompletedEventHandler)Delegate.Combine(keepAliveCompleted, value); }
            remove { keepAliveCompleted = (AsyncCompletedEventHandler)Delegate.Remove(keepAliveCompleted, value); }
        }

        /// <summary>
        /// Raises the <see cref="KeepAliveCompleted">KeepAliveCompleted</see> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs">AsyncCompletedEventArgs</see> that contains the event data.</param>
        protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            AsyncCompletedEventHandler handler = keepAliveCompleted;
            if (handler != null)
                handler(sender, e);
        }
        AsyncCompletedEventHandler keepAliveCompleted;

        /// <summary>
        /// Sends a CDUP command to the FTP server asynchronously to let it know the client is still alive. For Telnet sessions, the FTP client should
        /// send a certain command every minute to avoid being disconnected.
        /// </summary>
        /// <param name="userState">The optional user-defined object that will be passed to the callback method.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task"/> representing the asynchronous operation.</returns>
        /// <seealso cref="KeepAlive">KeepAlive</seealso>
        /// <seealso cref="SendCommandAsync(string, object)">SendCommandAsync</seealso>
        public System.Threading.Tasks.Task KeepAliveAsync(object userState = null)
        {
            return KeepAliveAsync(OnKeepAliveCompleted, userState);
        }

        #endregion

        #region ListRawName Event and Method

        /// <summary>
        /// Raised when the <see cref="ListRawName">ListRawName</see> or <see cref="ListRawNameAsync(ExtendedAsyncCompletedEventHandler{string[]}, object)">ListRawNameAsync</see> operation is completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted
        {
            // Uses the same Combine and Remove pattern as KeepAliveCompleted.
            add { listRawNameCompleted = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(listRawNameCompleted, value); }
            remove { listRawNameCompleted = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(listRawNameCompleted, value); }
        }

        /// <summary>
        /// Raises the <see cref="ListRawNameCompleted">ListRawNameCompleted</see> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="ExtendedAsyncCompletedEventArgs{T}">ExtendedAsyncCompletedEventArgs{string[]}</see> that contains the event data.</param>
        protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
        {
            // Copied to a local for the same reason as in OnKeepAliveCompleted.
            ExtendedAsyncCompletedEventHandler<string[]> handler = listRawNameCompleted;
            if (handler != null)
                handler(sender, e);
        }
        ExtendedAsyncCompletedEventHandler<string[]> listRawNameCompleted;

        /// <summary>
        /// Asynchronously lists the names of the child items
        /// in the specified directory.
        /// </summary>
        /// <param name="path">The FTP path of the directory in which the child items are being enumerated.</param>
        /// <param name="searchCondition">An value that
        /// searches the specified directory and returns names of child items that
        /// match the <paramref name="searchCondition">SearchCondition</paramref> value. If null, all files and directories
        /// are listed.</param>
        /// <param name="userState">The optional user-defined object that will be passed to the callback method.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, with the result containing an array of item names.</returns>
        /// <seealso cref="ListRawName(string,SearchCondition)">ListRawName</seealso>
        /// <seealso cref="FileInfoBase.Name">FileInfoBase.Name</seealso>
        public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, object userState = null)
        {
            return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Asynchronously lists the names of the child items
        /// in the specified directory.
        /// </summary>
        /// <param name="callback">The optional callback method to be executed when the asynchronous operation or completes.If this parameter is null, the callback method will not be invoked.</param>
        /// <param name="userState">The optional user-defined object that will be passed to the callback method.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, with the result containing an array of item names.</returns>
        /// <seealso cref="ListRawName(string,SearchCondition)">ListRawName</seealso>
        /// <seealso cref="FileInfoBase.Name">FileInfoBase.Name</seealso>
        public Task<string[]> ListRawNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null)
        {
            // Null path and condition list every item in the current directory.
            return ListRawNameAsync(null, null, callback, userState);
        }

        /// <summary>
        /// Asynchronously lists the names of the child items
        /// in the specified directory.
        /// </summary>
        /// <param name="userState">The optional user-defined object that will be passed to the callback method.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, with the result containing an array of item names.</returns>
        /// <seealso cref="ListRawName(string,SearchCondition)">ListRawName</seealso>
        /// <seealso cref="FileInfoBase.Name">FileInfoBase.Name</seealso>
        public Task<string[]> ListRawNameAsync(object userState = null)
        {
            return ListRawNameAsync(OnListRawNameCompleted, userState);
        }

        #endregion


        // Used when downloading multiple files as text. Sometimes the user may want to automatically
        // detect binary files and download in binary format. This is a array of wildcards that will
        // be matched against file names. Any file that matches any one of the provided wildcards will
        // be downloaded in binary mode. Otherwise this property is ignored. This module can determine
        // the binary mode automatically using simple detection, but it might not be 100% accurate.
        SearchCondition[] asciiFileSearchConditions;

        /// <summary>
        /// Configures which files should be transferred as ASCII files.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Multiple file transfers will be based on the specified value of the <see cref="TransferMode">TransferMode</see> property to use either ASCII or Binary transfers.
        /// This property specifies the wildcards of the files that should be transferred as ASCII files within the ASCII transfer mode. When it is not assigned, all
        /// files will be transferred according to the settings of the <see cref="TransferMode">TransferMode</see> property. If the file transfer type is <see cref="FileTransferType.Auto">Auto</see> and specified here, this property is only to set up the hint used
        /// to detect the file type. The file type is automatically detected after downloaded.
        /// </para>
        /// <para>
        /// Please note that the items in the local directory other than files will never be included in 
        /// the directory upload or download process.If the array contains no items, no match will be 
        /// found when enumerating local files in directories. 
        /// </para>
        /// </remarks>
        /// <seealso cref="TransferMode">TransferMode</seealso>
        /// <seealso cref="FileTransferType">FileTransferType</seealso>
        public SearchCondition[] AsciiFileSearchConditions
        {
            get { return asciiFileSearchConditions; }
            set { asciiFileSearchConditions = value; }
        }

        #region Smart Reconnection

        int reconnectionMaxRetries;

        /// <summary>
        /// Gets or sets the maximum number of attempts to reconnect to the server if the connection is lost.
        /// Defaults to 5.
        /// </summary>
        /// <remarks>
        /// This property does not apply if the value of the <see cref="FileSystem.FileSystemFeatures">FileSystemFeatures</see> property does not 
        /// include SmartReconnection or it is set to zero.
        /// </remarks>
        /// <seealso cref="ReconnectionFailureDelay" />
        public int ReconnectionMaxRetries
        {
            get { return reconnectionMaxRetries; }
            set
            {
                // Allowed range is 0 to 100. Zero turns reconnection off for every Sync operation.
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                reconnectionMaxRetries = value;
            }
        }

        int reconnectionFailureDelay = 5000;

        /// <summary>
        /// Gets or sets the amount of time to wait before reconnecting to the FTP server after a connection failure. Defaults to 5000 milliseconds.
        /// </summary>
        /// <remarks>
        /// A value of 0 will retry immediately. This property does not apply if the value of the 
        /// <see cref="FileSystem.FileSystemFeatures">FileSystemFeatures</see> property does not include SmartReconnection or it is set to zero.
        /// </remarks>
        /// <seealso cref="ReconnectionMaxRetries" />
        public int ReconnectionFailureDelay
        {
            get { return reconnectionFailureDelay; }
            set
            {
                // Negative delays are rejected. The value is in milliseconds, compared against
                // Environment.TickCount differences.
                if (value < 0 || value > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                reconnectionFailureDelay = value;
            }
        }
        int lastReconnectionFailureTime;

        internal void UpdateLastReconnectionFailureTime()
        {
            // Stores the tick count of the latest failed try. Reconnect compares against it to
            // decide whether to wait before the next try.
            lastReconnectionFailureTime = Environment.TickCount;
        }

        /// <summary>
        /// Used by multi-connection transfers to tell the parallel parts apart.
        /// </summary>
        internal int transferThreadCount;
        internal int transferThreadIndex;

        #endregion

        /// <summary>
        /// Normalizes the specified path by replacing embedded path separator characters with a 
        /// standard path separator character, path comparisons are case-insensitive.
        /// This property only supports UNIX-style paths. Not all servers support this feature.
        /// </summary>
        /// <value>
        /// <see langword="true">True</see> to normalize the path, otherwise, <see langword="false">False</see>.
        /// </value>
        /// <remarks>
        /// <para>
        /// This property only applies if this component has been authenticated, however, even if
        /// this component has been authenticated, this property may still fail to take effect if some
        /// server checking condition are not satisfied. This property is automatically assigned a value
        /// when authenticating a new server.
        /// </para>
        /// <para>
        /// An FTP server may support drive letters. In this case, paths such as "/disk/myfile.html"
        /// and "C:/disk/myfile.html" are equivalent. However this does not mean that paths such as
        /// "disk/myfile.html" are equal to the above. Since path components are processed as
        /// commands. Disabling the normalization effectively separate the functionality of commands
        /// from file paths. If this feature is supported at system level, it also affects how the
        /// commands will be executed. However, not all servers support this feature, this
        /// property may not have an effect to server behavior.
        /// </para>
        /// </remarks>
        public bool PathNormalization
        {
            // Reads and sets only the PathNormalization bit, leaving the other feature flags
            // untouched.
            get { return ((features & FileSystemFeatures.RequirePathNormalization) != 0); }
            set { if (value) features |= FileSystemFeatures.RequirePathNormalization; else features &= ~FileSystemFeatures.RequirePathNormalization; }
        }

        internal void WriteTraceMessage(TraceEventType eventType, TraceCategory category, string message)
        {
            // Does nothing when no listener manager is set. The client itself is the trace source
            // unless TraceSource has been assigned.
            if (TraceListenerManager != null)
                TraceListenerManager.WriteLine(TraceSource ?? this, eventType, category.ToString(), message);
        }

        internal void WriteTraceMessage(TraceEventType eventType, TraceCategory category, string message, params object[] args)
        {
            if (TraceListenerManager != null)
                TraceListenerManager.WriteLine(TraceSource ?? this, eventType, category.ToString(), message, args);
        }

        internal void WriteTraceMessage(TraceEventType eventType, TraceCategory category, string message, byte[] data, int offset, int count)
        {
            if (TraceListenerManager != null)
                TraceListenerManager.WriteLine(TraceSource ?? this, eventType, category.ToString(), message, data, offset, count);
        }

        /// <summary>
        /// Downloads a file from the FTP server to the local computer using multiple simultaneous connections.
        /// Multiple connections speed up the transfer at the cost of using more resources.
        /// This method blocks the calling thread until the transfer is complete.
        /// </summary>
        /// <param name="remotePath">The FTP path of the file to transfer. This cannot be a blank string.</param>
        /// <param name="localPath">The local file path of the destination. If the file exists already, it will be overwritten. 
        /// This method will never append a file extension to the specified file path.</param>
        /// <param name="parts">The number of partitions to download the file.</param>
        /// <param name="errorHandler">The method to be executed when an error occurs in a background thread. If this parameter is null and a background thread fails, the exception is ignored.
        /// You may also decide whether to cancel the download operation if any connection fails<see cref="MultiPartDownloadErrorEventArgs.Cancel">MultiPartDownloadErrorEventArgs.Cancel</see> or handle
        /// the exception properly in this method.</param>
        /// <param name="downloadCompletedEventHandler">The method to be executed when the download is complete. If this parameter is null, the method will not be invoked.</param>
        /// <returns>
        /// The result of the download is contained in the <see cref="TransferStatistics">TransferStatistics</see> property after the operation is completed.
        /// An <see cref="MultiPartDownloadResult">MultiPartDownloadResult</see> object containing information about the result of the download.
        /// </returns>
        /// <seealso cref="Download(string,string)">Download</seealso>
        public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, int parts, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
        {
            // 0, 0 and -1 mean start at the beginning of both files and download to the end of the
            // remote file.
            return MultiPartDownload(remotePath, localPath, 0, 0, -1, parts, true, errorHandler, downloadCompletedEventHandler);
        }

        /// <summary>
        /// Downloads a file from the FTP server to the local computer using multiple simultaneous connections.
        /// Multiple connections speed up the transfer at the cost of using more resources.
        /// This method blocks the calling thread until the transfer is complete.
        /// </summary>
        /// <param name="remotePath">The FTP path of the file to transfer. This cannot be a blank string.</param>
        /// <param name="localPath">The local file path of the destination. If the file exists already, it will be overwritten. 
        /// This method will never append a file extension to the specified file path.</param>
        /// <param name="remoteOffset">The position in the remote FTP file to begin downloading from. This position will be not be applied to the local path.
        /// The local position is always zero. The position value cannot be negative.</param>
        /// <param name="localOffset">The position in the local file to begin downloading to. This position will be not be applied to the remote path.
        /// If the local file is larger than this offset, it will be cleared.
        /// The remote position is always zero. The position value cannot be negative.</param>
        /// <param name="length">The maximum number of bytes to download. If not specified or less than 0, this method downloads all the data to the end of the file.</param>
        /// <param name="parts">The number of partitions to download the file.</param>
        /// <param name="errorHandler">The method to be executed when an error occurs in a background thread. If this parameter is null and a background thread fails, the exception is ignored.
        /// You may also decide whether to cancel the download operation if any connection fails<see cref="MultiPartDownloadErrorEventArgs.Cancel">MultiPartDownloadErrorEventArgs.Cancel</see> or handle
        /// the exception properly in this method.</param>
        /// <param name="downloadCompletedEventHandler">The method to be executed when the download is complete. If this parameter is null, the method will not be invoked.</param>
        /// <returns>
        /// The result of the download is contained in the <see cref="TransferStatistics">TransferStatistics</see> property after the operation is completed.
        /// An <see cref="MultiPartDownloadResult">MultiPartDownloadResult</see> object containing information about the result of the download.
        /// </returns>
        /// <seealso cref="Download(string,string)">Download</seealso>
        public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, long remoteOffset, long localOffset, long length, int parts, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
        {
            // Passes the caller's offsets and length through to the full overload unchanged.
            return MultiPartDownload(remotePath, localPath, remoteOffset, localOffset, length, parts, true, errorHandler, downloadCompletedEventHandler);
        }

        /// <summary>
        /// Raises the <see cref="FileSystem.TransferConfirm">TransferConfirm</see> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="FileSystemTransferConfirmEventArgs">FileSystemTransferConfirmEventArgs</see> instance that contains the event data.
        /// </param>
        protected internal override void OnTransferConfirm(TransferConfirmEventArgs e)
        {
            // Errors that will be handled by reconnection are kept from TransferConfirm handlers,
            // so only failures that will not be retried are offered for confirmation.
            if (e.Exception != null && IsReconnectionRequired(e.Exception, e.AsyncOp))
                return;
            base.OnTransferConfirm(e);
        }

        #region Reconnection Errors, Reconnecting and Reconnected Events and IsFatalError Method

        /// <summary>
        /// Raised when an exception occurs when communicating with the server.
        /// </summary>
        public event EventHandler<ReconnectionErrorCheckingEventArgs> ReconnectionErrorChecking
        {
            // Uses the same Combine and Remove pattern. A handler may force the reconnection
            // decision made in IsReconnectionRequired.
            add { reconnectionErrorChecking = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Combine(reconnectionErrorChecking, value); }
            remove { reconnectionErrorChecking = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Remove(reconnectionErrorChecking, value); }
        }
        EventHandler<ReconnectionErrorCheckingEventArgs> reconnectionErrorChecking;

        /// <summary>
        /// Raised when this class is trying to reconnect to the server.
        /// </summary>
        public event EventHandler<ReconnectingEventArgs> Reconnecting
        {
            // Raised before each try and repeatedly during the wait between tries. Setting Cancel
            // stops reconnection and rethrows the original error.
            add { reconnecting = (EventHandler<ReconnectingEventArgs>)Delegate.Combine(reconnecting, value); }
            remove { reconnecting = (EventHandler<ReconnectingEventArgs>)Delegate.Remove(reconnecting, value); }
        }
        EventHandler<ReconnectingEventArgs> reconnecting;

        /// <summary>
        /// Raised when the connection is reconnected.
        /// </summary>
        public event EventHandler<ReconnectedEventArgs> Reconnected
        {
            // Raised once, after a successful login and the attempt to restore the directory.
            add { reconnected = (EventHandler<ReconnectedEventArgs>)Delegate.Combine(reconnected, value); }
            remove { reconnected = (EventHandler<ReconnectedEventArgs>)Delegate.Remove(reconnected, value); }
        }
        EventHandler<ReconnectedEventArgs> reconnected;

        /// <summary>
        /// Determines whether an exception is really a fatal error.
        /// </summary>
        /// <param name="ex">
        /// The exception to check.
        /// </param>
        /// <returns>true if the exception is a fatal error that the client will not be able to recover from; otherwise, false.</returns>
        /// <remarks>
        /// This method is used internally to determine whether the client can recover from the exception. Generally, connection errors (such as network timeout) are not fatal. 
        /// Certain server error codes, such as authentication failures, are also not fatal.
        /// </remarks>
        public bool IsFatalError(Exception ex)
        {
            // Returns the same classification used for reconnection, evaluated with no async
            // operation attached.
            return IsReconnectionRequired(ex, null);
        }

        bool encounteredFatalError;

        /// <summary>
        /// Gets a <see cref="bool" /> value indicating whether this client has encountered a fatal error. This flag is reset when connecting or authenticating.
        /// </summary>
        /// <remarks>
        /// This property is set to true when this component fails to reconnect or the smart reconnection feature is disable (ReconnectionMaxRetries is zero). You
        /// can disconnect and connect the component again to reset.
        /// </remarks>
        public bool EncounteredFatalError { get { return encounteredFatalError; } }

        /// <summary>
        /// Decides whether an error should lead to reconnection. A ReconnectionErrorChecking
        /// handler can force the answer with True or False, and any other value falls through to
        /// the built-in rules. Those rules look at the innermost exception, so an error wrapped by
        /// another layer is still recognised.
        /// </summary>
        private bool IsReconnectionRequired(Exception error, AsyncOperation asyncOp)
        {
            ReconnectionErrorCheckingEventArgs args = new ReconnectionErrorCheckingEventArgs(asyncOp, error);
            OnReconnectionErrorChecking(args);
            switch (args.ReconnectionRequired)
            {
                case OptionValue.Yes:
                    return true;

                case OptionValue.No:
                    return false;
            }
            while (error.InnerException != null)
                error = error.InnerException;
            // Socket, TLS and invalid-operation errors are treated as a lost connection.
            if (error is SocketException || error is InvalidOperationException || error is TlsException)
                return true;
            FtpException ftpError = error as FtpException;
            if (ftpError != null)
            {
                // Timeouts and closed connections count as recoverable. So do the RFC 959 replies
                // 421 (service closing the control connection), 425 (cannot open the data
                // connection) and 426 (connection closed, transfer aborted). Other server replies,
                // such as permission or missing-file errors, return false so that they reach the
                // caller without a reconnect.
                if (ftpError.Status == FtpExceptionStatus.Timeout || ftpError.Status == FtpExceptionStatus.ConnectionClosed
                    || (ftpError.Response != null && (ftpError.Response.Code == 421 ||
                    ftpError.Response.Code == 425 || ftpError.Response.Code == 426)))
                    return true;
            }
            // A null error is not expected here, because error.InnerException is read without a
            // check.
            return false;
        }

        /// <summary>
        /// Drops the broken session, opens a new one with the stored connection and authentication
        /// parameters, and repeats until it succeeds, the caller cancels, or the retries run out.
        /// On success the previous working directory is restored and Reconnected is raised.
        /// Cancellation rethrows the original error rather than a reconnection error, so the caller
        /// sees the failure that started the process.
        /// </summary>
        private void Reconnect(Exception error, AsyncOperation asyncOp)
        {
            // Counts tries, starting at 1. It is raised only after a failed try, so its final
            // value is the number of the try that succeeded.
            int attempt = 1;
            // The working directory is read before the connection is closed and reopened, so the
            // directory the caller was in can be set again after logging back in.
            string directory = currentDirectory;
            while (true)
            {
                // Raised once per try before any waiting, so a handler can set Cancel and stop the
                // process before the delay starts.
                ReconnectingEventArgs reconnectingArgs = new ReconnectingEventArgs(asyncOp, error, attempt, false, 0);
                OnReconnecting(reconnectingArgs);
                if (reconnectingArgs.Cancel)
                {
                    WriteTraceMessage(TraceEventType.Information, TraceCategory.Connection, "Reconnection canceled. Error: " + error.Message);
                    throw error;
                }
                WriteTraceMessage(TraceEventType.Error, TraceCategory.Connection, "Connection to the server has been lost");
                int startTime = Environment.TickCount;
                // The delay applies only if the last failed reconnection was recent. For example,
                // with lastReconnectionFailureTime 10000, startTime 12000 and a delay of 5000, the
                // difference is 2000, which is 2000 <= 5000, so the loop waits the full 5000 ms
                // measured from startTime. If the last failure was longer ago than the delay, the
                // reconnect starts at once. Environment.TickCount differences are taken in
                // unchecked int arithmetic, so they stay correct across a wrap of the counter.
                if (startTime - lastReconnectionFailureTime <= ReconnectionFailureDelay)
                {
                    WriteTraceMessage(TraceEventType.Information, TraceCategory.Connection, String.Format("Waiting for {0} seconds to reconnect...", ReconnectionFailureDelay / 1000f));
                    int elapsed;
                    // Sleeps in 50 ms steps instead of one long sleep, so cancellation through
                    // IsCanceling or a Reconnecting handler is noticed within about 50 ms. Each
                    // step raises Reconnecting again with the elapsed time, so a handler can show
                    // waiting progress.
                    while ((elapsed = (Environment.TickCount - startTime)) < ReconnectionFailureDelay && !IsCanceling())
                    {
                        Thread.Sleep(50);
                        reconnectingArgs = new ReconnectingEventArgs(asyncOp, error, attempt, true, elapsed);
                        OnReconnecting(reconnectingArgs);
                        if (reconnectingArgs.Cancel)
                        {
                            WriteTraceMessage(TraceEventType.Information, TraceCategory.Connection, "Reconnection canceled. Error: " + error.Message);
                            throw error;
                        }
                    }
                }
                // Checked again after the wait because the loop above also ends when cancellation
                // is requested, and in that case no reconnect should be tried.
                if (IsCanceling())
                {
                    WriteTraceMessage(TraceEventType.Information, TraceCategory.Connection, "Reconnection canceled. Error: " + error.Message);
                    throw error;
                }
                WriteTraceMessage(TraceEventType.Information, TraceCategory.Connection, "Trying to reconnect...");

                // The old channels are closed before Connect is called so that the new session
                // does not start on top of a broken one.
                CloseConnection(ConnectionCloseMode.Reconnect, asyncOp);

                try
                {
                    ((IRemoteFileSystem)this).Connect(((IRemoteFileSystem)this).GetConnectionParameters());
                    ((IRemoteFileSystem)this).Authenticate(((IRemoteFileSystem)this).GetAuthenticationParameters());
                }
                catch (Exception ex)
                {
                    UpdateLastReconnectionFailureTime();
                    attempt++;
                    // attempt is raised before the comparison. With ReconnectionMaxRetries = 5,
                    // tries 1 to 5 are allowed, and the failure of try 5 makes attempt 6, which
                    // throws. A failure that this classification does not treat as recoverable,
                    // such as a rejected login, also ends the loop at once and sets the fatal
                    // flag.
                    if (attempt > ReconnectionMaxRetries || !IsReconnectionRequired(ex, asyncOp))
                    {
                        // Set only here, when reconnection gives up, so EncounteredFatalError
                        // reports that the session could not be restored.
                        encounteredFatalError = true;
                        WriteTraceMessage(TraceEventType.Error, TraceCategory.Connection, "Reconnection fails. Error: " + ex.Message);
                        // Rethrows the exception from the failed reconnection, not the error that
                        // started it.
                        throw;
                    }
                    continue;
                }
                break;
            }
            // currentDirectory may be null when no directory was ever set, and then nothing is
            // restored.
            if (directory != null)
            {
                // Restoring the directory is best effort. A failure here is swallowed so that a
                // working reconnection is not reported as failed just because the old directory is
                // gone.
                try
                {
                    SetCurrentDirectoryCore(directory, asyncOp);
                }
                catch { }
            }
            // The reconnected event carries the original error and the number of the try that
            // succeeded.
            ReconnectedEventArgs reconnectedArgs = new ReconnectedEventArgs(asyncOp, error, attempt);
            OnReconnected(reconnectedArgs);
        }

        #endregion

        #region Override Smart Reconnection Methods

        /// <summary>
        /// Creates the specified directory in the current directory synchronously.
        /// </summary>
        /// <param name="path">The name of the directory to be created.</param>
        /// <param name="item">The progress item to be used when reporting progress. This parameter may be null if no progress information is required.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <returns>The full path of the newly created directory.</returns>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // With zero retries the operation runs once with no catch, so every error goes
            // straight to the caller and Reconnect is never reached. With retries enabled, the
            // loop ends either by returning a result or by an exception: a non-recoverable error
            // is rethrown here, and exhausted retries are thrown from Reconnect.
            if (ReconnectionMaxRetries == 0)
                return CreateDirectoryCore(path, item, asyncOp);
            while (true)
            {
                try
                {
                    return CreateDirectoryCore(path, item, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        /// <summary>
        /// Changes the specified directory as the current working directory, or returns the name
        /// of the current directory. synchronously.
        /// </summary>
        /// <param name="path">The name of the directory to be changed. It cannot be a null or blank string.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            // The same retry pattern as CreateDirectorySync. The break after the try is reached
            // only when SetCurrentDirectoryCore completes without throwing.
            if (ReconnectionMaxRetries == 0)
                SetCurrentDirectoryCore(path, asyncOp);
            else
            {
                while (true)
                {
                    try
                    {
                        SetCurrentDirectoryCore(path, asyncOp);
                    }
                    catch (Exception ex)
                    {
                        if (!IsReconnectionRequired(ex, asyncOp))
                            throw;
                        Reconnect(ex, asyncOp);
                        continue;
                    }
                    break;
                }
            }
        }

        #region Check Remote Files / Directories

        /// <summary>
        /// Determines whether the specified file exists synchronously.
        /// </summary>
        /// <param name="filePath">The file path to check.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <returns><see langword="true"/> if the file exists, otherwise, <see langword="false"/>.</returns>
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            // The same retry pattern. An existence check has no side effects, so running it again
            // after a reconnect is harmless.
            if (ReconnectionMaxRetries == 0)
                return FileExistsCore(filePath, asyncOp);
            while (true)
            {
                try
                {
                    return FileExistsCore(filePath, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified directory exists synchronously.
        /// </summary>
        /// <param name="path">The directory to check.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <returns><see langword="true"/> if the directory exists, otherwise, <see langword="false"/>.</returns>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            // The same retry pattern as FileExistsSync.
            if (ReconnectionMaxRetries == 0)
                return DirectoryExistsCore(path, asyncOp);
            while (true)
            {
                try
                {
                    return DirectoryExistsCore(path, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        #endregion

        #region Remote File Item Methods

        /// <summary>
        /// Deletes a remote file in an FTP server synchronously.
        /// </summary>
        /// <param name="path">The path of the remote file to be deleted.</param>
        /// <param name="item">The progress item to be used when reporting progress. This parameter may be null if no progress information is required.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // The same retry pattern as the other operations, with an existence check made after
            // each reconnect before deciding whether to repeat the delete.
            if (ReconnectionMaxRetries == 0)
                DeleteFileCore(path, item, asyncOp);
            else
            {
                while (true)
                {
                    try
                    {
                        DeleteFileCore(path, item, asyncOp);
                    }
                    catch (Exception ex)
                    {
                        if (!IsReconnectionRequired(ex, asyncOp))
                            throw;
                        Reconnect(ex, asyncOp);
                        if (!FileExistsCore(path, asyncOp))
                            break;
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes a directory and all its contents in an FTP server synchronously.
        /// </summary>
        /// <param name="path">The remote path of the directory to be deleted.</param>
        /// <param name="item">The progress item to be used when reporting progress. This parameter may be null if no progress information is required.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // The same pattern as DeleteFileSync, checking the directory after each reconnect.
            if (ReconnectionMaxRetries == 0)
                DeleteDirectoryCore(path, item, asyncOp);
            else
            {
                while (true)
                {
                    try
                    {
                        DeleteDirectoryCore(path, item, asyncOp);
                    }
                    catch (Exception ex)
                    {
                        if (!IsReconnectionRequired(ex, asyncOp))
                            throw;
                        Reconnect(ex, asyncOp);
                        if (!DirectoryExistsCore(path, asyncOp))
                            break;
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Retrieves detailed information about the specified item in the FTP server synchronously.
        /// </summary>
        /// <param name="path">The path of the remote item for which to obtain information. This cannot be an empty or null string.</param>
        /// <param name="parts">The <see cref="GetItemInfoParts">FileInfoParts</see> that specifies what portion of the FileInfo needs to be loaded. <see cref="GetItemInfoParts.All">GetItemInfoParts.All</see> will get all information that is applicable for the item.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            // The same retry pattern. The whole lookup is repeated from the start after a
            // reconnect.
            if (ReconnectionMaxRetries == 0)
                return GetItemInfoCore(path, parts, asyncOp);
            while (true)
            {
                try
                {
                    return GetItemInfoCore(path, parts, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns the date and time the specified file in an FTP server was written to synchronously.
        /// </summary>
        /// <param name="path">The path of the file to get information for.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <returns>A <see cref="DateTime"/> object containing the last write time.</returns>
        /// <seealso cref="SetLastWriteTime" />
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            // The same retry pattern as GetItemInfoSync.
            if (ReconnectionMaxRetries == 0)
                return GetLastWriteTimeCore(path, asyncOp);
            while (true)
            {
                try
                {
                    return GetLastWriteTimeCore(path, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        /// <summary>
        /// Sets the date and time that the specified file in an FTP server was last written to synchronously.
        /// </summary>
        /// <param name="path">The path of the file to set.</param>
        /// <param name="time">A <see cref="DateTime"/> containing the value to set for the last
        /// write time.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <seealso cref="GetLastWriteTime" />
        protected internal override void SetLastWriteTimeSync(string path, DateTime time, AsyncOperation asyncOp)
        {
            // The same retry pattern. Setting the same time twice gives the same result, so a
            // repeat after reconnecting is harmless.
            if (ReconnectionMaxRetries == 0)
                SetLastWriteTimeCore(path, time, asyncOp);
            else
            {
                while (true)
                {
                    try
                    {
                        SetLastWriteTimeCore(path, time, asyncOp);
                    }
                    catch (Exception ex)
                    {
                        if (!IsReconnectionRequired(ex, asyncOp))
                            throw;
                        Reconnect(ex, asyncOp);
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Retrieves the length of the specified file in bytes synchronously.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <seealso cref="FileInfoBase.Length" />
        protected internal override long GetFileLengthSync(string path, AsyncOperation asyncOp)
        {
            // The same retry pattern as GetLastWriteTimeSync.
            if (ReconnectionMaxRetries == 0)
                return GetFileLengthCore(path, asyncOp);
            while (true)
            {
                try
                {
                    return GetFileLengthCore(path, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        #endregion

        #region List Directories

        /// <summary>
        /// Lists the contents (names or information) in the specified directory in an FTP server synchronously.
        /// </summary>
        /// <param name="path">The directory path to list.</param>
        /// <param name="basePath">A base path corresponding to <paramref name="path"/>, which may be included in the <see cref="FtpFileInfo.Path"/> property. If it is null or blank, path will be used as the base path.</param>
        /// <param name="searchCondition">The search condition. If null, all files and directories are listed.</param>
        /// <param name="flags">The <see cref="ListDirFlags"/> value that is a combination of flags that can be used to improve the speed and memory usage.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object to handle the asynchronous operation. This parameter is null for synchronous operations.</param>
        /// <returns>A <see cref="FileInfoCollection"/> containing the specified items in the specified directory.</returns>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            // The same retry pattern. A listing broken off partway is started again from the
            // beginning, not resumed.
            if (ReconnectionMaxRetries == 0)
                return ListDirectoryCore(path, basePath, searchCondition, flags, asyncOp);
            while (true)
            {
                try
                {
                    return ListDirectoryCore(path, basePath, searchCondition, flags, asyncOp);
                }
                catch (Exception ex)
                {
                    if (!IsReconnectionRequired(ex, asyncOp))
                        throw;
                    Reconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        #endregion

        #endregion
    }
}
