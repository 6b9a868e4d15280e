using System;
using System.Net;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using System.Collections;
using System.ComponentModel;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro.Diagnostics;
using ComponentPro.Licensing.Mail;


namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides client functionality for the POP3 protocol, defined in RFC 1939.
    /// </summary>
	///
	/// <remarks>
	/// <para>
	/// POP3 (Post Office Protocol Version 3) is a client/server protocol that allows an e-mail
	/// client to read a user's e-mail from the mailbox on the user's server.
	/// </para>
	/// </remarks>
	///
	/// <example>
	/// <para><b>Reading messages</b></para>
	///
	/// <para>
	/// To read available messages, <see cref="Connect(string)">connect</see>, <see cref="Authenticate(string,string)">authenticate</see>,
	/// <see cref="ListMessages()">get a list of available messages</see> and then
	/// <see cref="DownloadPop3Message(int,Pop3EnvelopeParts)">retrieve all or some parts of them</see> or
	/// use the <see cref="DownloadMailMessage(int)"/> method
	/// to retrieve the entire message for composing a <see cref="MailMessage"/> object:
	/// </para>
	///
	/// <code>
	/// using ( Pop3 pop = new Pop3() )
	/// {
	///      pop.Connect( "pop.mailhost.example" );
	///      pop.Authenticate( "username", "password" );
	///
	///      Pop3MessageCollection messages = pop.ListMessages();
	///      Console.WriteLine(
	///          "Found {0} messages:",
	///          messages.Count );
	///
	///      foreach ( Pop3Message message in messages )
	///      {
	///          Console.WriteLine(
	///              "{0}, {1} bytes, message id: {2}",
	///              message.MessageInboxIndex,
	///              message.Size,
	///              message.UniqueId );
	///      }
	/// }
	/// </code>
    /// </example>
    public partial class Pop3 : Component, IAsyncOperationOwner
    {
        #region Name

        internal const string ObjectName = "Pop3";
        private static int instanceCount;
        private int instanceId;

        /// <summary>
        /// Default POP3 port, 110.
        /// </summary>
        public const int DefaultPort = 110;

        /// <summary>
        /// Default POP3 over SSL port, 995.
        /// </summary>
        public const int DefaultImplicitSslPort = 995;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an asynchronous <see cref="AuthenticateAsync(string,string,Pop3AuthenticationMethod)">AuthenticateAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous authentication operation completes." )]
        public event AsyncCompletedEventHandler AuthenticateCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="ConnectAsync(string,int)">ConnectAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous ConnectAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<string> ConnectCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="DisconnectAsync()"/> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DisconnectAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<string> DisconnectCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="ReadResponseAsync()">ReadResponseAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous ReadResponseAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<string> ReadResponseCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="SendCommandAsync(string,bool)">SendCommandAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous SendCommandAsync operation completes." )]
        public event AsyncCompletedEventHandler SendCommandCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="GetMailboxStatAsync()">GetMailboxStatAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous GetMailboxStatAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<Pop3MailboxStat> GetMailboxStatCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="UpgradeConnectionAsync()">UpgradeConnection</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous UpgradeConnectionAsync operation completes." )]
        public event AsyncCompletedEventHandler UpgradeConnectionCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="UndeleteAsync()">UndeleteAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous UndeleteAsync operation completes." )]
        public event AsyncCompletedEventHandler UndeleteCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="DeleteAsync(int)">DeleteAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DeleteAsync operation completes." )]
        public event AsyncCompletedEventHandler DeleteCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="ListMessagesAsync()">ListMessagesAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous ListMessagesAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<Pop3MessageCollection> ListMessagesCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="DownloadMessageHeadersAsync(int,Stream)">DownloadMessageHeadersAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DownloadMessageHeadersAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageHeadersCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="DownloadPop3MessageAsync(int,Pop3EnvelopeParts)">DownloadPop3MessageAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DownloadPop3MessageAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<Pop3Message> DownloadPop3MessageCompleted;
        /// <summary>
        /// Occurs when an asynchronous <see cref="DownloadMessageAsync(int,string)">DownloadMessageAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DownloadMessageAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="DownloadMailMessageAsync(int)">DownloadMailMessageAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous DownloadMailMessageAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<MailMessage> DownloadMailMessageCompleted;

        /// <summary>
        /// Occurs when an asynchronous <see cref="GetMessageInboxIndexAsync(string)">GetMessageInboxIndexAsync</see> operation completes.
        /// </summary>
        [Description( "Occurs when an asynchronous GetMessageInboxIndexAsync operation completes." )]
        public event ExtendedAsyncCompletedEventHandler<int?> GetMessageInboxIndexCompleted;
        #endregion

        #region Events (Event Handlers)

        /// <summary>
        /// Notifies any attached parties who are interested when a command is being sent to or have been
        /// received from a POP3 server. This event is mostly useful for debugging purposes.
        /// </summary>
        ///
        /// <remarks>
        ///
        /// <para>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="CommandResponseEventArgs.html">CommandResponseEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </para>
        ///
        /// </remarks>
        public event CommandResponseEventHandler CommandResponse;

        /// <summary>
        /// Raised the <see cref="CommandResponse"/> event.
        /// </summary>
        protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e )
        {
            var temp = CommandResponse;
            if ( temp == null  )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

        /// <summary>
        /// Notifies any attached parties who are interested when Pop3 object changes state. This event is mostly
        /// useful for debugging purposes.
        /// </summary>
        ///
        /// <remarks>
        ///
        /// <para>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="MailClientStateChangedEventArgs.html">MailClientStateChangedEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </para>
        ///
        /// </remarks>
        public event MailClientStateChangedEventHandler StateChanged;

        /// <summary>
        /// Raised the <see cref="StateChanged"/> event.
        /// </summary>
        protected virtual void OnStateChanged(
            object sender,
            MailClientStateChangedEventArgs e )
        {
            MailClientStateChangedEventHandler temp = StateChanged;
            if ( temp == null )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

        /// <summary>
        /// Notifies any attached parties who are interested about the transfer progress.
        /// </summary>
        ///
        /// <remarks>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="Pop3ProgressEventArgs.html">Pop3ProgressEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </remarks>
        public event EventHandler<Pop3ProgressEventArgs> Progress;

        /// <summary>
        /// Raised the <see cref="Progress"/> event.
        /// </summary>
        protected virtual void OnProgress(
            object sender,
            Pop3ProgressEventArgs e )
        {
            EventHandler<Pop3ProgressEventArgs> temp = Progress;
            if ( temp == null )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

        /// <summary>
        /// Notifies any attached parties who are interested about a message list progress.
        /// </summary>
        ///
        /// <remarks>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="Pop3MessageListProgressEventArgs.html">Pop3MessageListProgressEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </remarks>
        public event Pop3MessageListProgressEventHandler MessageListProgress;

        /// <summary>
        /// Raised the <see cref="MessageListProgress"/> event.
        /// </summary>
        protected virtual void OnMessageListProgress(
            object sender,
            Pop3MessageListProgressEventArgs e )
        {
            Pop3MessageListProgressEventHandler temp = MessageListProgress;
            if ( temp == null )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

        /// <summary>
        /// Notifies any attached parties who are interested that a certificate has been received from the server.
        /// </summary>
        ///
        /// <remarks>
        ///
        /// <para>
        /// This event can be used to examine the received server certificate prior to completing authentication.
        /// If no handler is attached, a certificate that fails verification is rejected.
        /// </para>
        ///
        /// <para>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="CertificateReceivedEventArgs.html">CertificateReceivedEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </para>
        ///
        /// </remarks>
        ///
        /// <example>
        ///
        /// <code>
        /// using ( Pop3 pop = new Pop3() )
        /// {
        ///     pop.CertificateReceived +=
        ///         delegate ( object sender, CertificateReceivedEventArgs e )
        ///         {
        ///             // Choose whether to accept or reject the received certificate.
        ///             e.Accept = true;
        ///         };
        ///
        ///     pop.Connect( "pop.mailhost.example", Pop3.DefaultImplicitSslPort, SecurityMode.ImplicitSsl );
        ///     pop.Authenticate( "username", "password" );
        ///     // ...
        /// }
        /// </code>
        ///
        /// </example>
        ///
        public event CertificateReceivedEventHandler CertificateReceived;

        /// <summary>
        /// Raised the <see cref="CertificateReceived"/> event.
        /// </summary>
        protected virtual void OnCertificateReceived(
            object sender,
            CertificateReceivedEventArgs e )
        {
            CertificateReceivedEventHandler temp = CertificateReceived;
            if ( temp == null )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

        /// <summary>
        /// Notifies any attached parties who are interested when a certificate is needed for authentication with the
        /// server.
        /// </summary>
        ///
        /// <remarks>
        ///
        /// <para>
        /// Note that the sender parameter passed to the event handler is equal to the Pop3 object that raised
        /// the event, while the e parameter is always equal to <a href="CertificateRequiredEventArgs.html">CertificateRequiredEventArgs</a>.
        /// You need to cast sender and/or e accordingly in order to use the Pop3 object or the event  information.
        /// </para>
        ///
        /// </remarks>
        ///
        public event CertificateRequiredEventHandler CertificateRequired;

        /// <summary>
        /// Raised the <see cref="CertificateRequired"/> event.
        /// </summary>
        protected virtual void OnCertificateRequired(
            object sender,
            CertificateRequiredEventArgs e )
        {
            CertificateRequiredEventHandler temp = CertificateRequired;
            if ( temp == null )
                return;

            if ( e.AsyncOp == null )
                temp( sender, e );
            else e.AsyncOp.SynchronizationContext.Send( delegate { temp( sender, e ); }, null );
        }

		#endregion

        #region Fields

        private object syncRoot = new object();
        private Encoding encoding = Encoding.UTF8;
        private Pop3Config config;
        private IStreamSocketFactory proxy;
        private Pop3Channel connection;
        private int timeout = 60000;
        private int abortTimeout = 3000;
        private MailClientState state;
        private MailClientTransferState transferState;
        private AsyncOperation asyncOp;
        private bool busy;
        private bool aborting;
        private int lastActivity;
        private bool connected;
        private bool authenticated;
        private string capabilities;
        private Pop3AuthenticationMethod[] authMethods;
        private Pop3AuthenticationMethod[] supportedAuthMethods;
        private string apopTimestamp;
        private bool isExchangeServer;
        private bool isExchange2000;
        private bool isIesMailServer;
        private ArrayList sizeListCache;
        private ArrayList uniqueIdListCache;
        private Hashtable uniqueIdTable;
        private int statMessageCount = -1;
        private long statMailboxSize = -1;
        private int responseState = -1;
        private long responseBytes;
        private string welcome;
        private bool secured;
        private string host;
        private int port;
        private string authenticatedUser;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the Pop3 class.
        /// </summary>
        public Pop3()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Pop3 class.
        /// </summary>
        ///
        /// <param name="container">Container holding this Pop3 object.</param>
        ///
        /// <exception cref="System.ArgumentNullException">Value of <paramref name="container"/> is null.</exception>
        public Pop3( IContainer container )
        {
            if ( container == null )
                throw new ArgumentNullException( "container" );
            Initialize();
            container.Add( this );
        }

        /// <summary>
        /// Initializes all fields with default values. Called by all constructor overloads.
        /// </summary>
        private void Initialize()
        {
            UltimateLicenseManager.c_G3E();
            InternalUtils.InitLicenses();

            Config = new Pop3Config();
            instanceId = Interlocked.Increment( ref instanceCount );
            Reset();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the authenticated user.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string UserName
        {
            get { return authenticatedUser; }
        }

        /// <summary>
        /// Gets the name of the server the object is connected to.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public string ServerName
        {
            get { return host; }
        }

        /// <summary>
        /// Gets the port of the server the object is connected to.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public int ServerPort
        {
            get { return port; }
        }

        /// <summary>
        /// Gets or sets the proxy used to connect to the server.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public WebProxyEx Proxy
        {
            get
            {
                lock ( syncRoot )
                {
                    if ( proxy == null )
                        proxy = new WebProxyEx();
                    return proxy as WebProxyEx;
                }
            }
            set
            {
                if ( value == null )
                    throw new ArgumentNullException( "value" );
                BeginOperation();
                proxy = value;
                EndOperation();
            }
        }

        /// <summary>
        /// Gets or sets the encoding used for commands.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public Encoding Encoding
        {
            get { return encoding; }
            set
            {
                if ( value == null )
                    throw new ArgumentNullException( "value" );
                BeginOperation();
                encoding = value;
                EndOperation();
            }
        }

        /// <summary>
        /// Gets or sets advanced settings for the Pop3 object.
        /// </summary>
        [Description( "Advanced settings for the Pop3 object." )]
        [Category( "Behavior" )]
        public Pop3Config Config
        {
            get { return config; }
            set
            {
                if ( value == null )
                    throw new ArgumentNullException( "value", "Value cannot be null." );
                config = value;
            }
        }

        /// <summary>
        /// Gets the features supported by the server.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public Pop3Features SupportedFeatures
        {
            get
            {
                lock ( syncRoot )
                {
                    EnsureConnected();
                    if ( apopTimestamp != null )
                        return Pop3Features.APop;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the authentication methods supported by the server.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public Pop3AuthenticationMethod[] SupportedAuthenticationMethods
        {
            get
            {
                lock ( syncRoot )
                {
                    EnsureConnected();
                    return supportedAuthMethods;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection is secured.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool IsConnectionSecured
        {
            get
            {
                lock ( syncRoot )
                {
                    EnsureConnected();
                    return secured;
                }
            }
        }

        /// <summary>
        /// Gets or sets the length of time in milliseconds before the operation times out.
        /// </summary>
        [Category( "Behavior" )]
        [Description( "Specifies the length of time before the operation times out." )]
        [DefaultValue( 60000 )]
        public int Timeout
        {
            get { return timeout; }
            set
            {
                if ( value < -1 )
                    throw InternalUtils.GetArgumentOutOfRangeException( "value", value, "Timeout is out of range of valid values." );
                if ( value < 1 )
                    value = -1;
                else if ( value < 1000 )
                    value = 1000;
                BeginOperation();
                timeout = value;
                EndOperation();
            }
        }

        /// <summary>
        /// Gets or sets the length of time in milliseconds before the cancellation operation times out.
        /// </summary>
        [Description( "Specifies the length of time before the cancellation operation times out." )]
        [DefaultValue( 3000 )]
        [Category( "Behavior" )]
        public int AbortTimeout
        {
            get { return abortTimeout; }
            set
            {
                if ( value < 1000 )
                    value = 1000;
                BeginOperation();
                abortTimeout = value;
                EndOperation();
            }
        }

        /// <summary>
        /// Gets the current state of the object.
        /// </summary>
        public MailClientState State
        {
            get { return state; }
        }

        /// <summary>
        /// Gets the local end point of the connection.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            get
            {
                lock ( syncRoot )
                {
                    EnsureConnected();
                    return connection.LocalEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets the remote end point of the connection.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public EndPoint RemoteEndPoint
        {
            get
            {
                lock ( syncRoot )
                {
                    EnsureConnected();
                    return connection.RemoteEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the object is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if ( state == MailClientState.Disposed )
                    throw new ObjectDisposedException( ObjectName );
                return connected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the session is authenticated.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return authenticated; }
        }

        /// <summary>
        /// Gets a value indicating whether an operation is in progress.
        /// </summary>
        public bool IsBusy
        {
            get { return busy; }
        }

        /// <summary>
        /// Gets the total size of the mailbox.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public long MailboxSize
        {
            get { return GetMailboxStat().Size; }
        }

        /// <summary>
        /// Gets the number of messages in the mailbox.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public int MessageCount
        {
            get { return GetMailboxStat().MessageCount; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Aborts the operation in progress.
        /// </summary>
        public void Cancel()
        {
            lock ( syncRoot )
            {
                if ( !busy )
                {
                    WriteTrace( TraceEventType.Information, MailTraceSource.A, "Not aborting operation, nothing to abort." );
                    return;
                }
                if ( aborting )
                {
                    WriteTrace( TraceEventType.Information, MailTraceSource.A, "Already aborting operation." );
                    return;
                }
                WriteTrace( TraceEventType.Information, MailTraceSource.A, "Aborting operation." );
                ResetActivity();
                aborting = true;
            }
        }

        /// <summary>
        /// Connects to the server on the default port.
        /// </summary>
        public string Connect( string serverName )
        {
            return Connect( serverName, DefaultPort, SecurityMode.None );
        }

        /// <summary>
        /// Connects to the server on the given port.
        /// </summary>
        public string Connect( string serverName, int serverPort )
        {
            return Connect( serverName, serverPort, SecurityMode.None );
        }

        /// <summary>
        /// Connects to the server on the default port for the given security mode.
        /// </summary>
        public string Connect( string serverName, SecurityMode security )
        {
            return Connect( serverName, 0, security );
        }

        /// <summary>
        /// Connects to the server and returns its welcome message.
        /// </summary>
        public string Connect( string serverName, int serverPort, SecurityMode security )
        {
            ValidateServer( ref serverName, ref serverPort, security );
            return ConnectInternal( serverName, serverPort, null, security );
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public string Disconnect()
        {
            return Disconnect( false );
        }

        /// <summary>
        /// Disconnects from the server, optionally rolling back deletions first.
        /// </summary>
        public string Disconnect( bool rollbackChanges )
        {
            return DisconnectInternal( rollbackChanges );
        }

        /// <summary>
        /// Authenticates the session using the given method.
        /// </summary>
        public void Authenticate( string userName, string password, Pop3AuthenticationMethod method )
        {
            if ( userName == null )
                throw new ArgumentNullException( "userName" );
            if ( userName.Trim().Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "userName" );
            if ( password == null )
                throw new ArgumentNullException( "password" );
            if ( password.Trim().Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "password" );
            AuthenticateInternal( userName, password, method );
        }

        /// <summary>
        /// Authenticates the session, choosing the method automatically.
        /// </summary>
        public void Authenticate( string userName, string password )
        {
            Authenticate( userName, password, Pop3AuthenticationMethod.Auto );
        }

        /// <summary>
        /// Undeletes all messages marked for deletion.
        /// </summary>
        public void Undelete()
        {
            UndeleteInternal();
        }

        /// <summary>
        /// Marks the message at the given index for deletion.
        /// </summary>
        public void Delete( int messageInboxIndex )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            DeleteInternal( messageInboxIndex );
        }

        /// <summary>
        /// Secures the current connection.
        /// </summary>
        public void UpgradeConnection()
        {
            UpgradeConnectionInternal( null );
        }

        /// <summary>
        /// Lists the messages in the mailbox with the given parts.
        /// </summary>
        public Pop3MessageCollection ListMessages( Pop3EnvelopeParts parts )
        {
            if ( parts == 0 )
                throw new ArgumentException( "No fields specified.", "parts" );
            return ListMessagesInternal( parts );
        }

        /// <summary>
        /// Lists the messages in the mailbox.
        /// </summary>
        public Pop3MessageCollection ListMessages()
        {
            return ListMessages( Pop3EnvelopeParts.SimpleParts );
        }

        /// <summary>
        /// Downloads the headers of a message to a stream.
        /// </summary>
        public long DownloadMessageHeaders( int messageInboxIndex, Stream output )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            if ( output == null )
                throw new ArgumentNullException( "output" );
            if ( !output.CanWrite )
                throw new IOException( "Stream is not writable." );
            return DownloadMessageHeadersInternal( messageInboxIndex, output );
        }

        /// <summary>
        /// Downloads the given parts of a message.
        /// </summary>
        public Pop3Message DownloadPop3Message( int messageInboxIndex, Pop3EnvelopeParts parts )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            if ( parts == 0 )
                throw new ArgumentException( "No fields specified.", "parts" );
            return DownloadPop3MessageInternal( messageInboxIndex, parts );
        }

        /// <summary>
        /// Downloads a message to a stream.
        /// </summary>
        public long DownloadMessage( int messageInboxIndex, Stream output )
        {
            if ( output == null )
                throw new ArgumentNullException( "output" );
            if ( !output.CanWrite )
                throw new IOException( "Stream is not writable." );
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            return DownloadMessageInternal( messageInboxIndex, output );
        }

        /// <summary>
        /// Downloads a message to a file.
        /// </summary>
        public long DownloadMessage( int messageInboxIndex, string fileName )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            if ( fileName == null )
                throw new ArgumentNullException( "fileName" );
            if ( fileName.Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "fileName" );
            return DownloadMessageInternal( messageInboxIndex, fileName );
        }

        /// <summary>
        /// Downloads a message and parses it into a <see cref="MailMessage"/>.
        /// </summary>
        public MailMessage DownloadMailMessage( int messageInboxIndex )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            return DownloadMailMessageInternal( messageInboxIndex );
        }

        /// <summary>
        /// Returns the inbox index of the message with the given unique id, or null if not found.
        /// </summary>
        public int? GetMessageInboxIndex( string uniqueId )
        {
            return GetMessageInboxIndexInternal( uniqueId );
        }

        /// <summary>
        /// Sends a raw command to the server.
        /// </summary>
        public void SendCommand( string command, bool multiline )
        {
            if ( command == null )
                throw new ArgumentNullException( "command" );
            if ( command.Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "command" );
            SendCommandInternal( command, multiline );
        }

        /// <summary>
        /// Reads a response line to a command sent by <see cref="SendCommand"/>.
        /// </summary>
        public string ReadResponse()
        {
            return ReadResponseInternal();
        }

        /// <summary>
        /// Returns a string identifying this object.
        /// </summary>
        public override string ToString()
        {
            return string.Format( "{0}: {1}", ObjectName, instanceId );
        }

        /// <summary>
        /// Returns the number of messages and the total size of the mailbox.
        /// </summary>
        public Pop3MailboxStat GetMailboxStat()
        {
            BeginOperation();
            try
            {
                EnsureAuthenticated();
                if ( ( statMessageCount < 0 ) || ( statMailboxSize < 0 ) )
                {
                    string response = Execute( "STAT", false );
                    Pop3Utils.ParseStatusResponse( response, out statMessageCount, out statMailboxSize );
                }
                return new Pop3MailboxStat( statMailboxSize, statMessageCount );
            }
            catch ( Exception ex ) { HandleException( ex ); throw; }
            finally { EndOperation(); }
        }

        #endregion

        #region IAsyncOperationOwner Members

        AsyncOperation IAsyncOperationOwner.CurrentOperation
        {
            get { return asyncOp; }
            set { asyncOp = value; }
        }

        private static object ExecuteAsyncMethod( object instance, AsyncOperation asyncOperation, int methodId, params object[] args )
        {
            Pop3 pop = (Pop3)instance;

            pop.asyncOp = asyncOperation;
            switch ( (AsyncMethod)methodId )
            {
                case AsyncMethod.Connect:
                    return pop.ConnectInternal( (string)args[0], (int)args[1], null, (SecurityMode)args[2] );
                case AsyncMethod.Disconnect:
                    return pop.DisconnectInternal( (bool)args[0] );
                case AsyncMethod.Authenticate:
                    pop.AuthenticateInternal( (string)args[0], (string)args[1], (Pop3AuthenticationMethod)args[2] );
                    return null;
                case AsyncMethod.Undelete:
                    pop.UndeleteInternal();
                    return null;
                case AsyncMethod.Delete:
                    pop.Delete( (int)args[0] );
                    return null;
                case AsyncMethod.UpgradeConnection:
                    pop.UpgradeConnectionInternal( null );
                    return null;
                case AsyncMethod.ListMessages:
                    return pop.ListMessagesInternal( (Pop3EnvelopeParts)args[0] );
                case AsyncMethod.DownloadMessageHeaders:
                    return pop.DownloadMessageHeadersInternal( (int)args[0], (Stream)args[1] );
                case AsyncMethod.DownloadPop3Message:
                    return pop.DownloadPop3MessageInternal( (int)args[0], (Pop3EnvelopeParts)args[1] );
                case AsyncMethod.DownloadMessageToFile:
                    return pop.DownloadMessageInternal( (int)args[0], (string)args[1] );
                case AsyncMethod.DownloadMessageToStream:
                    return pop.DownloadMessageInternal( (int)args[0], (Stream)args[1] );
                case AsyncMethod.DownloadMailMessage:
                    return pop.DownloadMailMessageInternal( (int)args[0] );
                case AsyncMethod.GetMessageInboxIndex:
                    return pop.GetMessageInboxIndexInternal( (string)args[0] );
                case AsyncMethod.SendCommand:
                    pop.SendCommandInternal( (string)args[0], (bool)args[1] );
                    return null;
                case AsyncMethod.ReadResponse:
                    return pop.ReadResponseInternal();
                case AsyncMethod.GetMailboxStat:
                    return pop.GetMailboxStat();
            }
            throw new ArgumentException( string.Format( "Unexpected async method id: {0} of {1}.", methodId, ObjectName ) );
        }

        private enum AsyncMethod
        {
            Connect = 0,
            Disconnect = 1,
            Authenticate = 2,
            Reserved = 3,
            Undelete = 4,
            Delete = 5,
            UpgradeConnection = 6,
            ListMessages = 7,
            DownloadMessageHeaders = 8,
            DownloadPop3Message = 9,
            DownloadMessageToFile = 10,
            DownloadMessageToStream = 11,
            DownloadMailMessage = 12,
            GetMessageInboxIndex = 13,
            SendCommand = 14,
            ReadResponse = 15,
            GetMailboxStat = 16,
        }

        #endregion
    }
}
