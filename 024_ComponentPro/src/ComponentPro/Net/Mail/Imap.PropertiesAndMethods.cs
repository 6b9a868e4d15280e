using System;
using System.Net;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using ComponentPro.Licensing.Mail;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides functonality that enables the host application to access email storage on IMAP4-compatible mail servers.
    /// </summary>
    /// 
    ///<threadsafe static="true" instance="false"/>
    public partial class Imap : Component, IAsyncMethodHost
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="Imap"/> class.
        /// </summary>
        public Imap()
        {
            Initialize();
        }

        #region Initalization


        private void Initialize()
        {
            // The license checks run first, so a failing check throws before any field, including
            // Config, is set up.
            UltimateLicenseManager.VerifyRuntimeLicense();

            InternalUtils.InitLicenses();


            string encodingName;

            // The Windows code page of the system encoding is mapped to a charset name for IMAP
            // messaging. Pages 1256 and 1258 deliberately map to utf-8 rather than to a
            // code-page-specific name.
            switch (InternalUtils.SystemEncoding.CodePage)
            {
                case (1250): encodingName = "iso-8859-2"; break;
                case (1251): encodingName = "windows-1251"; break;
                case (1252): encodingName = "iso-8859-1"; break;
                case (1253): encodingName = "iso-8859-7"; break;
                case (1254): encodingName = "iso-8859-9"; break;
                case (1255): encodingName = "iso-8859-8"; break;
                case (1256): encodingName = "utf-8"; break;
                case (1257): encodingName = "iso-8859-13"; break;
                case (1258): encodingName = "utf-8"; break;
                case (874): encodingName = "iso-8859-11"; break;
                // Any code page not listed keeps the system encoding itself, as the else branch
                // below shows.
                default: encodingName = null; break;
            }
            if (encodingName != null)
                encoding = InternalUtils.GetEncoding(encodingName);
            else
                encoding = InternalUtils.SystemEncoding;

            Config = new ImapConfig();

            // Interlocked gives each instance a distinct number even when instances are created on
            // several threads at once. ToString prints this number.
            instanceId = Interlocked.Increment(ref instanceCounter);

            // State is initialized last, after the encoding and Config already exist.
            ResetState();
        }


        #endregion

        #region Fields


        private int _timeoutMillisec = 60000;
        private int _abortTimeout = 3000;


        private object _lockObject = new object();

        #endregion

        #region Event Deselect completed

        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        /// <param name="purgeDeleted">A value indicating whether messages marked as deleted must be purged.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task DeselectAsync(bool purgeDeleted, AsyncCompletedEventHandler callback, object userState)
        {
            // The purge flag is the only argument packed for the asynchronous call. No state is
            // checked before dispatch.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 13, new object[] { purgeDeleted });
        }


        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        /// <param name="purgeDeleted">A value indicating whether messages marked as deleted must be purged.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task DeselectAsync(bool purgeDeleted, object userState)
        {
            // Omitting the callback routes completion through OnDeselectCompleted.
            return DeselectAsync(purgeDeleted, new AsyncCompletedEventHandler(OnDeselectCompleted), userState);
        }


        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        /// <param name="purgeDeleted">A value indicating whether messages marked as deleted must be purged.</param>
        public Task DeselectAsync(bool purgeDeleted)
        {
            return DeselectAsync(purgeDeleted, new AsyncCompletedEventHandler(OnDeselectCompleted), null);
        }


        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task DeselectAsync(AsyncCompletedEventHandler callback, object userState)
        {
            // Without an explicit flag, deselecting does not purge deleted messages.
            return DeselectAsync(false, callback, userState);
        }


        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task DeselectAsync(object userState)
        {
            return DeselectAsync(false, new AsyncCompletedEventHandler(OnDeselectCompleted), userState);
        }


        /// <summary>
        /// Deselects the current folder asynchronously.
        /// </summary>
        public Task DeselectAsync()
        {
            return DeselectAsync(false, new AsyncCompletedEventHandler(OnDeselectCompleted), null);
        }

        #endregion

        #region Public properties


        /// <summary>
        /// Gets the name of the user associated with connection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UserName { get { return userName; } }


        /// <summary>
        /// Gets the name of the mail server for this connection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServerName { get { return serverName; } }

        /// <summary>
        /// Gets the port number of the mail server that this connection connects to.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ServerPort { get { return serverPort; } }


        /// <summary>
        /// Gets information about the current folder.
        /// </summary>
        public Folder WorkingFolder
        {
            get
            {
                // Monitor.Enter with a ref flag lets the finally block release the lock only if it
                // was actually taken. ValidateState runs while the lock is held.
                bool __locked = false;
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return currentFolder;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="WebProxyEx"/> used by connection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WebProxyEx Proxy
        {
            get
            {
                lock (_lockObject)
                {
                    if (connectionSettings == null)
                        connectionSettings = new WebProxyEx();

                    // The proxy is created lazily under the lock. Two threads reading at once
                    // therefore get the same instance.
                    return connectionSettings as WebProxyEx;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // The null check precedes BlockDuringInvocation, so a null value throws without
                // waiting on an operation in progress.
                BlockDuringInvocation();


                connectionSettings = value;


                UndefineStateVariables();
            }
        }


        /// <summary>
        /// Gets or sets a character encoding that is used for IMAP messaging with the specified email server.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Encoding Encoding
        {
            get
            {
                return encoding;
            }
            set
            {

                if (value == null)
                    throw new ArgumentNullException("value");

                // The field is assigned only after BlockDuringInvocation returns, and
                // UndefineStateVariables follows the assignment.
                BlockDuringInvocation();


                encoding = value;


                UndefineStateVariables();
            }
        }


        /// <summary>
        /// Gets or sets the configuration settings associated with this IMAP client.
        /// </summary>
        public ImapConfig Config
        {
            get
            {
                return config;
            }
            set
            {
                // Unlike the other setters, this one neither calls BlockDuringInvocation nor
                // UndefineStateVariables. It only rejects null.
                if (value == null)
                    throw new ArgumentNullException("value", "Value cannot be null.");


                config = value;
            }
        }



        /// <summary>
        /// Gets the supported features of the current mailbox.
        /// Applicable to disconnected IMAP stated only.
        /// </summary>
        public ImapFeatures SupportedFeatures
        {
            get
            {
                // The lock is held for both the ValidateState call and the read of the field. The
                // finally block exits the lock only if it was acquired.
                bool __locked = false;
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return serverFeatures;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }

        /// <summary>
        /// Gets or sets set of enabled features of the IMAP connection.
        /// </summary>
        public ImapFeatures EnabledFeatures
        {
            get
            {
                return _enabledFeatures;
            }
            set
            {

                // This setter has no null check because ImapFeatures is a value type. Any
                // combination, including none, is accepted.
                BlockDuringInvocation();


                _enabledFeatures = value;


                UndefineStateVariables();
            }
        }


        /// <summary>
        /// The default enables UniqueIdPlus, LiteralPlus and Idle.
        /// </summary>
        private ImapFeatures _enabledFeatures = ImapFeatures.UniqueIdPlus | ImapFeatures.LiteralPlus | ImapFeatures.Idle;


        /// <summary>
        /// Gets the array of authentication methods supported by the email server.
        /// Applicable to disconnected IMAP stated only.
        /// </summary>
        public ImapAuthenticationMethod[] SupportedAuthenticationMethods
        {
            get
            {
                bool __locked = false;
                // The array field itself is returned, not a copy, from inside the lock and after
                // ValidateState.
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return allowedAuthenticationMethods;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection is secured.
        /// </summary>
        public bool IsConnectionSecured
        {
            get
            {
                // ValidateState runs under the lock before the flag is read.
                bool __locked = false;
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return secured;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }


        /// <summary>
        /// Gets or sets the timeout value, in milliseconds.
        /// </summary>
        public int Timeout
        {
            get
            {
                return _timeoutMillisec;
            }
            set
            {
                // Only values below -1 are rejected. Because this check runs first, an invalid
                // value throws even while an operation is in progress.
                if (value < -1)
                    throw InternalUtils.GetArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");

                // Zero is normalized to -1, and values from 1 to 999 are raised to 1000. For
                // example, 0 becomes -1, 500 becomes 1000, 60000 stays 60000, and -5 throws.
                if (value < 1)
                    value = -1;

                else if (value < 1000)
                    value = 1000;


                // Normalization happens before this call, but the field is written only after it
                // returns.
                BlockDuringInvocation();


                _timeoutMillisec = value;


                // After every accepted change this call runs, in the same order as the Proxy,
                // Encoding and EnabledFeatures setters.
                UndefineStateVariables();

            }
        }


        /// <summary>
        /// Gets or sets maximal timeout needed to abort operation by sending 'DONE' IMAP command.
        /// </summary>
        public int AbortTimeout
        {
            get
            {
                return _abortTimeout;
            }
            set
            {
                // Every value under 1000 is raised to 1000, including zero and negatives, so this
                // setter never throws for range. For example, -1 becomes 1000 and 2500 stays 2500.
                if (value < 1000)
                    value = 1000;


                BlockDuringInvocation();


                _abortTimeout = value;


                UndefineStateVariables();

            }
        }


        /// <summary>
        /// Gets current state of this client's connection state machine.
        /// </summary>
        public MailClientState State { get { return state; } }



        /// <summary>
        /// Gets the local endpoint.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EndPoint LocalEndPoint
        {
            get
            {

                // The endpoint is read from connection under the lock and only after ValidateState
                // passes.
                bool __locked = false;
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return connection.LocalEndPoint;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }


        /// <summary>
        /// Gets the remote endpoint.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            get
            {

                // The same lock and ValidateState sequence as LocalEndPoint applies here.
                bool __locked = false;
                try
                {
                    Monitor.Enter(_lockObject, ref __locked);

                    ValidateState();

                    return connection.RemoteEndPoint;

                }
                finally { if (__locked) Monitor.Exit(_lockObject); }
            }
        }


        /// <summary>
        /// Gets a value indicating whether the client is connected.
        /// </summary>
        public bool IsConnected { get { if (state == MailClientState.Disposed) throw new ObjectDisposedException(ComponentName); return connected; } }

        /// <summary>
        /// Gets a value indicating whether the client has been successfully authenticated.
        /// </summary>
        public bool IsAuthenticated { get { return authenticated; } }


        /// <summary>
        /// Gets a value indicating whether clear-text login is disabled.
        /// Applicable to disconnected IMAP state only.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ClearTextLoginDisabled { get { return loginDisabled; } }


        /// <summary>
        /// Gets a value that indicates whether IMAP client is busy.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy { get { return operationPending; } }


        #endregion

        #region Public methods

        /// <summary>
        /// Cancels a pending asynchronous operation.
        /// </summary>
        public void Cancel()
        {
            bool __locked = false;
            try
            {
                Monitor.Enter(_lockObject, ref __locked);


                // Cancel does nothing unless an operation is in progress.
                if (!operationPending)
                    return;


                // If a cancel was already requested, this second call returns without calling
                // RequestCancel again.
                if (idleStopRequested)
                    return;


                // RequestCancel runs before the flag is set, and both happen under the lock.
                // Concurrent Cancel calls therefore issue at most one request.
                RequestCancel();


                idleStopRequested = true;

            }
            finally { if (__locked) Monitor.Exit(_lockObject); }

        }

        /// <summary>
        /// Establishes a connection to an IMAP server.
        /// 
        /// Creates the first TCP connection using normal (or secured) port.
        /// Reads the connection intro message and obtain server capabilities using CAPABILITY command.
        /// In the case non-authenticated mode the natural result of this method is the "Not authenticated" state.
        /// In the case of default security mode, Connect method will not attempt to use STARTTLS command in the first connection.
        /// </summary>
        /// <param name="serverName">A server name.</param>
        /// <returns>A intro message from server.</returns>

        public string Connect(string serverName)
        {
            // This overload uses DefaultPort with SecurityMode.None.
            return Connect(serverName, DefaultPort, SecurityMode.None);
        }


        /// <summary>
        /// Establishes a connection to specified IMAP server.
        /// Creates the first TCP connection using normal (or secured) port.
        /// Reads the connection intro message and obtain server capabilities using CAPABILITY command.
        /// In the case non-authenticated mode the natural result of this method is the "Not authenticated" state.
        /// In the case of default security mode, Connect method will not attempt to use STARTTLS command in the first connection.
        /// </summary>
        /// <param name="serverName">A server name.</param>
        /// <param name="serverPort">The port number of the IMAP server.</param>
        /// <returns>A intro message from server.</returns>
        public string Connect(string serverName, int serverPort)
        {
            return Connect(serverName, serverPort, SecurityMode.None);
        }


        /// <summary>
        /// Establishes a connection to a mail server by using specified security settings.
        /// Creates the first TCP connection using normal (or secured) port.
        /// Reads the connection intro message and obtain server capabilities using CAPABILITY command.
        /// In the case of default security mode, Connect method will not attempt to use STARTTLS command.
        /// </summary>
        /// <param name="serverName">A server name.</param>
        /// <param name="security">Security mode.</param>
        /// <returns>A intro message from server.</returns>
        public string Connect(string serverName, SecurityMode security)
        {
            // Port 0 is passed on to CheckServer together with the security mode.
            return Connect(serverName, 0, security);
        }

        /// <summary>
        /// Establishes a connection to a mail server at specified port.
        /// Creates the first TCP connection using normal (or secured) port.
        /// Reads the connection intro message and obtain server capabilities using CAPABILITY command.
        /// In the case of default security mode, Connect method will not attempt to use STARTTLS command in the first connection.
        /// </summary>
        /// <param name="serverName">A server name.</param>
        /// <param name="serverPort">The port number of the server.</param>
        /// <param name="securityMode">Security mode.</param>
        /// <returns>A intro message from server.</returns>

        public string Connect(string serverName, int serverPort, SecurityMode securityMode)
        {
            // serverName and serverPort are passed by ref and may be replaced before the
            // connection is established.
            CheckServer(ref serverName, ref serverPort, securityMode);


            return ConnectCore(serverName, serverPort, null, securityMode, asyncOperation);
        }


        /// <summary>
        /// Closes the connection to the mail server.
        /// </summary>
        /// <returns>A response from server.</returns>
        public string Disconnect()
        {
            return DisconnectCore();
        }

        /// <summary>
        /// Upgrades connection to secured (TLS/SSL) mode.
        /// This operation fails if connection is secured already or if STARTTLS command is not supported.
        /// </summary>
        public void UpgradeConnection() { SecureCore(null); }


        /// <summary>
        /// Authenticates current session by using given credentials and best authentication method supported by the server.
        /// The first argument is user name of the account. A user name is typically full e-mail address, without display name.
        /// <para>
        /// For example:
        /// <code>
        /// imap.Authenticate("superman@yourdomain.com", "xxxx");
        /// </code>
        /// </para>
        /// Be sure the credentials are valid because the method fails if the specified user name and password do not pass the authentication.
        /// </summary>
        /// <param name="userName">User name of the mail account.</param>
        /// <param name="password">A password nassociated with given account.</param>
        public void Authenticate(string userName, string password)
        {
            // The Auto method is used, so the same argument checks apply as in the three-argument
            // overload.
            Authenticate(userName, password, ImapAuthenticationMethod.Auto);
        }

        /// <summary>
        /// Authenticates current session by using given authentication method.
        /// The provided authentication method must be supported by the server.
        /// Be sure the credentials and authentication method are valid because the method fails if method does not pass the authentication.
        /// </summary>
        /// <param name="method">An authentication method.</param>
        public void Authenticate(ImapAuthenticationMethod method)
        {
            AuthenticateCore(method);
        }


        /// <summary>
        /// Authenticates current session by using given credentials and authentication method.
        /// The provided authentication method must be supported by the server.
        /// Be sure the credentials and authentication method are valid because the method fails if either credentials or authentication method does not pass the authentication.
        /// </summary>
        /// <param name="userName">A user name.</param>
        /// <param name="password">A password.</param>
        /// <param name="method">An authentication method.</param>
        public void Authenticate(string userName, string password, ImapAuthenticationMethod method)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");


            // A user name made only of whitespace is rejected as empty, although the untrimmed
            // value is what gets passed on.
            if (userName.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");


            if (password == null)
                throw new ArgumentNullException("password");


            // Whitespace-only passwords are rejected in the same way.
            if (password.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "password");


            AuthenticateCore(userName, password, method);
        }


        /// <summary>
        /// Authenticates current session by using using given token and authentication method.
        /// The provided authentication method must be supported by the server.
        /// Token must be a ready to used string token (in case of OAuth 2.0 authentication method).
        /// Be sure the credentials and authentication method are valid because the method fails if either credentials or authentication method does not pass the authentication.
        /// <para>
        /// Example of authentication using OAuth 2.0 authentication method:
        /// <code>
        /// string token = getAuthenticationToken();
        /// imap.Authenticate(token, ImapAuthenticationMethod.OAuth20);
        /// </code>
        /// </para>
        /// </summary>
        /// <param name="token">A ready to use authentication token.</param>
        /// <param name="method">A token-based authentication method (such as OAuth 2.0 token authentication).</param>
        public void Authenticate(string token, ImapAuthenticationMethod method)
        {
            if (token == null)
                throw new ArgumentNullException("token");


            // A whitespace-only token is rejected.
            if (token.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "token");


            // OAuth20 is the only method accepted with a token. Any other method throws
            // ImapException before AuthenticateCore runs.
            if (method != ImapAuthenticationMethod.OAuth20)
                throw new ImapException(string.Format("Authentication method {0} is not token-based.", method), MailClientExceptionStatus.OperationFailure);


            // The user name is passed as null and the token travels in the password position.
            AuthenticateCore(null, token, method);
        }



        /// <summary>
        /// Checks for updates.
        /// Connection must be estalished, but it is not necessary to be authenticated.
        /// Invokes StatusReceived event.
        /// </summary>
        /// <param name="duration">Duration in minutes of one IDLE operation. Default value is 1 minutes.</param>
        /// <returns>True - if any changes has been detected, false - the otherwise.</returns>
        public bool CheckForUpdates(int duration)
        {
            // The duration is in minutes and must be at least 1. Zero and negative values throw.
            if (duration < 1)
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");


            return IdleCore(duration);
        }


        /// <summary>
        /// Checks for updates.
        /// Connection must be estalished, but it is not necessary to be authenticated.
        /// Invokes StatusReceived event.
        /// </summary>
        /// <returns>True - if any changes has been detected, false - the otherwise.</returns>
        public bool CheckForUpdates()
        {
            return CheckForUpdates(1);
        }



        /// <summary>
        /// Sends a user-defined command to the server.
        /// </summary>
        /// <param name="command">A IMAP command.</param>
        /// <param name="parameters">The parameters of the command.</param>
        public void SendCommand(string command, params object[] parameters)
        {

            if (command == null)
                throw new ArgumentNullException("command");


            // A whitespace-only command is rejected.
            if (command.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "command");


            // An explicit null array is rejected. Calling with no extra arguments passes an empty
            // array, which is allowed.
            if (parameters == null)
                throw new ArgumentNullException("parameters");


            SendCommandCore(command, parameters);
        }


        /// <summary>
        /// Reads a complete IMAP response from the server.
        /// </summary>
        public ImapResponse ReadResponse()
        {
            return ReadResponseCore();
        }





        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>

        public override string ToString()
        {
            // The output combines ComponentName with the per-instance number assigned at construction.
            return string.Format("{0}: {1}", ComponentName, instanceId);
        }




        #endregion



        #region Mail system methods

        /// <summary>
        /// Copies an email message from current working folder to the folder.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be copied.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <returns>An object that represents copied message.</returns>
        public ImapCopyMessageReference CopyMessage(ImapMessageSet messageSet, string destinationFolder)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");


            if (destinationFolder == null)
                throw new ArgumentNullException("destinationFolder");


            // An empty name is rejected, but, unlike user names, names made only of whitespace are
            // not.
            if (destinationFolder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "destinationFolder");


            return CopyMessageCore(messageSet, destinationFolder);
        }

        /// <summary>
        /// Copies an email message from current working folder to the folder.
        /// </summary>
        /// <param name="messageInboxIndex">A position of the message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <returns>An object that represents copied message.</returns>
        public ImapCopyMessageReference CopyMessage(int messageInboxIndex, string destinationFolder)
        {
            return CopyMessage(ImapMessageSet.FromSingle(messageInboxIndex), destinationFolder);
        }


        /// <summary>
        /// Copies an email message from current working folder to the folder.
        /// </summary>
        /// <param name="uniqueId">A unique identifier of the message.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <returns>An object that represents copied message.</returns>
        public ImapCopyMessageReference CopyMessage(string uniqueId, string destinationFolder)
        {
            return CopyMessage(ImapMessageSet.FromSingle(uniqueId), destinationFolder);
        }


        /// <summary>
        /// Moves an email message from current working folder to the folder.
        /// </summary>
        /// <param name="sequenceNumber">A position of the message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public void MoveMessage(int sequenceNumber, string destinationFolder)
        {
            // The copy runs before the delete. If the copy throws, the source message is not
            // marked deleted.
            CopyMessage(sequenceNumber, destinationFolder);
            DeleteMessage(sequenceNumber);
        }


        /// <summary>
        /// Moves an email message from current working folder to the folder.
        /// </summary>
        /// <param name="uniqueId">A unique identifier of the message.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public void MoveMessage(string uniqueId, string destinationFolder)
        {
            // Copying first means a failed copy leaves the source message untouched.
            CopyMessage(uniqueId, destinationFolder);
            DeleteMessage(uniqueId);
        }


        /// <summary>
        /// Moves an email message from current working folder to the folder.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be copied.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public void MoveMessage(ImapMessageSet messageSet, string destinationFolder)
        {
            // The delete only runs after CopyMessage has returned normally.
            CopyMessage(messageSet, destinationFolder);
            DeleteMessage(messageSet);
        }




        /// <summary>
        /// Uploads the message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="message">The message that to be uploaded.</param>
        /// <param name="flags">Value indicating flags of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, MailMessage message, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            // Only the empty string is rejected here. Whitespace-only folder names pass through.
            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            if (message == null)
                throw new ArgumentNullException("message");


            return UploadMessageCore(folder, message, flags, keywords);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="from">The mailbox of the sender.</param>
        /// <param name="to">The mailbox of the recipient.</param>
        /// <param name="subject">The message subject.</param>
        /// <param name="body">The message body.</param>
        /// <param name="flags">Value indicating flags of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            // from, to, subject and body are not checked here and are passed as given, including
            // null.
            return UploadMessageCore(folder, from, to, subject, body, flags, keywords);
        }


        /// <summary>
        /// Uploads the message to specified folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Value indicating flags of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, Stream input, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            if (input == null)
                throw new ArgumentNullException("input");


            return UploadMessageCore(folder, input, flags, keywords);
        }


        /// <summary>
        /// Uploads the message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="path">The path to message file that to be uploaded.</param>
        /// <param name="flags">Value indicating flags of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string path, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            if (path == null)
                throw new ArgumentNullException("path");


            // path is checked only for null. An empty path is passed on unchanged.
            return UploadMessageCore(folder, path, flags, keywords);
        }




        /// <summary>
        /// Uploads the message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="message">The message that to be uploaded.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, MailMessage message)
        {
            // A null keywords array is passed explicitly to the params parameter.
            return UploadMessage(folder, message, ImapMessageFlags.None, null);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="from">The mailbox of the sender.</param>
        /// <param name="to">The mailbox of the recipient.</param>
        /// <param name="subject">The message subject.</param>
        /// <param name="body">The message body.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string from, string to, string subject, string body)
        {
            return UploadMessage(folder, from, to, subject, body, ImapMessageFlags.None, null);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, Stream input)
        {
            return UploadMessage(folder, input, ImapMessageFlags.None, null);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="path">The path to message file that to be uploaded.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string path)
        {
            return UploadMessage(folder, path, ImapMessageFlags.None, null);
        }




        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="message">The message that to be uploaded.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, MailMessage message, ImapMessageFlags flags)
        {
            return UploadMessage(folder, message, flags, null);
        }

        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="from">The mailbox of the sender.</param>
        /// <param name="to">The mailbox of the recipient.</param>
        /// <param name="subject">The message subject.</param>
        /// <param name="body">The message body.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
        {
            return UploadMessage(folder, from, to, subject, body, flags, null);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, Stream input, ImapMessageFlags flags)
        {
            return UploadMessage(folder, input, flags, null);
        }


        /// <summary>
        /// Uploads a message to a folder.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="path">The path to message file that to be uploaded.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadMessage(string folder, string path, ImapMessageFlags flags)
        {
            return UploadMessage(folder, path, flags, null);
        }



        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message.
        /// </summary>
        /// <param name="folder">The name of the folder where the message should be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
        {
            // This overload passes null keywords to the overload that validates the arguments.
            return UploadRawMessage(folder, input, flags, internalDate, null);
        }


        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message.
        /// </summary>
        /// <param name="folder">The name of the folder where the message should be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates value of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <returns>The unique identifier assigned to the message.</returns>
        public string UploadRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, params string[] keywords)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            if (input == null)
                throw new ArgumentNullException("input");


            if (internalDate == null)
                throw new ArgumentNullException("internalDate");


            // Reading Length requires a stream that supports it. A non-seekable stream throws
            // here, before any upload starts.
            var size = input.Length;

            // The length is capped at int.MaxValue. For example, a stream of 2,147,483,648 bytes
            // throws, while one of 2,147,483,647 bytes is allowed.
            if (size > int.MaxValue)
                throw new InvalidOperationException("Stream is too long.");


            return UploadMessageWithDateCore(folder, input, flags, internalDate, keywords);
        }


        #endregion



        #region Event Copy message completed

        /// <summary>
        /// Occurs after a <see cref="CopyMessageAsync(string,string)"/> call has been completed.
        /// </summary>
        [Description("Occurs after a CopyMessageAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> CopyMessageCompleted
        {
            add
            {
                // This add accessor never takes a lock. It reads the current delegate, builds a
                // combined delegate and publishes it with CompareExchange only if no other thread
                // swapped the field in between. If another thread did, the loop retries with the
                // value it saw, so concurrent subscriptions are never lost.
                var _onCompletedDelegate_l = copyMessageCompletedHandler;
                ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>)Delegate.Combine(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref copyMessageCompletedHandler, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
            remove
            {
                // This is the same compare-and-swap retry as in the add accessor, using
                // Delegate.Remove. Removing a handler that was never added leaves the list
                // unchanged, and the loop still ends after one pass.
                var _onCompletedDelegate_l = copyMessageCompletedHandler;
                ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>)Delegate.Remove(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref copyMessageCompletedHandler, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
        }


        /// <summary>
        /// Raises the <see cref="E:ComponentPro.Net.Mail.Imap.CopyMessageCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnCopyMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapCopyMessageReference> e)
        {
            // The field is copied to a local first. A handler removed on another thread after the
            // null check then cannot turn the invocation into a null call.
            var onCompleted = copyMessageCompletedHandler;

            if (onCompleted != null)
                onCompleted(sender, e);
        }




        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be copied.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(ImapMessageSet messageSet, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");


            if (destinationFolder == null)
                throw new ArgumentNullException("destinationFolder");


            if (destinationFolder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "destinationFolder");



            // Arguments are validated synchronously before dispatch, so bad input throws to the
            // caller instead of being reported through the completion callback.
            return AsyncHelper.RunAsync<ImapCopyMessageReference>(this, callback, userState, InvokeAsyncMethod, 19, new object[] { messageSet, destinationFolder });
        }


        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be copied.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(ImapMessageSet messageSet, string destinationFolder, object userState)
        {
            // When no callback is given, OnCopyMessageCompleted is used, which raises
            // CopyMessageCompleted.
            return CopyMessageAsync(messageSet, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
        }


        /// <summary>
        /// Copies an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be copied.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        public Task CopyMessageAsync(ImapMessageSet messageSet, string destinationFolder)
        {
            // This overload is declared to return the non-generic Task, although it forwards to
            // the generic overload.
            return CopyMessageAsync(messageSet, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
        }




        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState)
        {
            // This overload converts the index with FromMessageIndex and then reuses the validated
            // messageSet overload.
            return CopyMessageAsync(ImapMessageSet.FromSingle(messageInboxIndex), destinationFolder, callback, userState);
        }


        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder, object userState)
        {
            return CopyMessageAsync(messageInboxIndex, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
        }


        /// <summary>
        /// Copies an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder)
        {
            return CopyMessageAsync(messageInboxIndex, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
        }




        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState)
        {
            // FromUniqueId is called before the overload that validates the arguments, so a bad
            // uniqueId surfaces from that conversion.
            return CopyMessageAsync(ImapMessageSet.FromSingle(uniqueId), destinationFolder, callback, userState);
        }


        /// <summary>
        /// Copies an email message to a specified folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder, object userState)
        {
            return CopyMessageAsync(uniqueId, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
        }


        /// <summary>
        /// Copies an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be copied to.</param>
        public Task<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder)
        {
            return CopyMessageAsync(uniqueId, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
        }



        #endregion


        #region Event Move message completed

        /// <summary>
        /// Occurs when an asynchronous <see cref="MoveMessageAsync(string,string)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous MoveMessageAsync operation completes.")]
        public event AsyncCompletedEventHandler MoveMessageCompleted
        {
            add
            {
                // This is the lock-free compare-and-swap subscription loop again. It retries until
                // no other thread has changed the field between the read and the exchange.
                var _onCompletedDelegate_l = asyncCompletedHandler16;
                AsyncCompletedEventHandler _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (AsyncCompletedEventHandler)Delegate.Combine(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref asyncCompletedHandler16, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
            remove
            {
                // This is the lock-free removal loop. It retries until the exchange succeeds
                // against the value last read.
                var _onCompletedDelegate_l = asyncCompletedHandler16;
                AsyncCompletedEventHandler _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (AsyncCompletedEventHandler)Delegate.Remove(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref asyncCompletedHandler16, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
        }


        /// <summary>
        /// Raises the <see cref="E:MoveMessageCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnMoveMessageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A local snapshot of the handler list keeps the null check and the call consistent if
            // a handler is removed on another thread.
            var onCompleted = asyncCompletedHandler16;

            if (onCompleted != null)
                onCompleted(sender, e);
        }



        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be moved.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(ImapMessageSet messageSet, string destinationFolder, AsyncCompletedEventHandler callback, object userState)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");


            if (destinationFolder == null)
                throw new ArgumentNullException("destinationFolder");


            if (destinationFolder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "destinationFolder");


            // Validation happens up front, before the asynchronous invocation is created.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 18, new object[] { messageSet, destinationFolder });
        }


        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be moved.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(ImapMessageSet messageSet, string destinationFolder, object userState)
        {
            // Omitting the callback routes completion to the MoveMessageCompleted event.
            return MoveMessageAsync(messageSet, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
        }


        /// <summary>
        /// Moves an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="messageSet">A set of message sequence numbers or message unique identifiers that identifies message to be moved.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public Task MoveMessageAsync(ImapMessageSet messageSet, string destinationFolder)
        {
            return MoveMessageAsync(messageSet, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
        }



        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(int messageInboxIndex, string destinationFolder, AsyncCompletedEventHandler callback, object userState)
        {
            return MoveMessageAsync(ImapMessageSet.FromSingle(messageInboxIndex), destinationFolder, callback, userState);
        }

        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(int messageInboxIndex, string destinationFolder, object userState)
        {
            return MoveMessageAsync(messageInboxIndex, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
        }

        /// <summary>
        /// Moves an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="messageInboxIndex">A position of a message in inbox, starting with 0.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public Task MoveMessageAsync(int messageInboxIndex, string destinationFolder)
        {
            return MoveMessageAsync(messageInboxIndex, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
        }




        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(string uniqueId, string destinationFolder, AsyncCompletedEventHandler callback, object userState)
        {
            return MoveMessageAsync(ImapMessageSet.FromSingle(uniqueId), destinationFolder, callback, userState);
        }


        /// <summary>
        /// Moves an email message from current folder to a destination folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task MoveMessageAsync(string uniqueId, string destinationFolder, object userState)
        {
            return MoveMessageAsync(uniqueId, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
        }


        /// <summary>
        /// Moves an email message to the a specified folder asynchronously.
        /// </summary>
        /// <param name="uniqueId">A message unique identifier.</param>
        /// <param name="destinationFolder">The name of the destination folder where the specified message must be moved to.</param>
        public Task MoveMessageAsync(string uniqueId, string destinationFolder)
        {
            return MoveMessageAsync(uniqueId, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
        }



        #endregion


        #region Event Upload raw message complete

        /// <summary>
        /// Occurs after a <see cref="UploadRawMessageAsync(string,System.IO.Stream,ImapMessageFlags,MailDateTime,string[])"/> call has been completed.
        /// </summary>
        [Description("Occurs after a UploadRawMessageAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> UploadRawMessageCompleted
        {
            add
            {
                // This is the lock-free compare-and-swap subscription loop. Concurrent adds are
                // retried rather than overwritten.
                var _onCompletedDelegate_l = stringCompletedHandler3;
                ExtendedAsyncCompletedEventHandler<string> _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref stringCompletedHandler3, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
            remove
            {
                // This is the lock-free removal loop, mirroring the add accessor.
                var _onCompletedDelegate_l = stringCompletedHandler3;
                ExtendedAsyncCompletedEventHandler<string> _oldDelegate;
                do
                {
                    _oldDelegate = _onCompletedDelegate_l;
                    var _newDelegate = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(_oldDelegate, value);
                    _onCompletedDelegate_l = Interlocked.CompareExchange(ref stringCompletedHandler3, _newDelegate, _oldDelegate);
                } while (_onCompletedDelegate_l != _oldDelegate);
            }
        }


        /// <summary>
        /// Raises the <see cref="E:ComponentPro.Net.Mail.Imap.UploadRawMessageCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnUploadRawMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // A local snapshot is taken so the null check and the invocation see the same
            // delegate.
            var onCompleted = stringCompletedHandler3;

            if (onCompleted != null)
                onCompleted(sender, e);
        }



        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message asynchronously.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates values of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");


            if (folder.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "folder");


            if (input == null)
                throw new ArgumentNullException("input");


            if (internalDate == null)
                throw new ArgumentNullException("internalDate");


            // The same length check as the synchronous upload runs before dispatch, so an
            // oversized or non-seekable stream fails on the calling thread.
            var size = input.Length;

            if (size > int.MaxValue)
                throw new InvalidOperationException("Stream is too long.");



            // The keywords value may be null and is passed through as given.
            return AsyncHelper.RunAsync<string>(this, callback, userState, InvokeAsyncMethod, 20, new object[] { folder, input, flags, internalDate, keywords });
        }


        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message asynchronously.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates values of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, object userState)
        {
            return UploadRawMessageAsync(folder, input, flags, internalDate, keywords, new ExtendedAsyncCompletedEventHandler<string>(OnUploadRawMessageCompleted), userState);
        }


        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates values of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <param name="keywords">Keywords of the message.</param>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords)
        {
            return UploadRawMessageAsync(folder, input, flags, internalDate, keywords, new ExtendedAsyncCompletedEventHandler<string>(OnUploadRawMessageCompleted), null);
        }


        /// <summary>
        /// Uploads a message to a folder with specified internal date-and-time of the message asynchronously.
        /// </summary>
        /// <param name="folder">The name of the folder where the message to be uploaded.</param>
        /// <param name="input">A stream containing the message that to be uploaded.</param>
        /// <param name="flags">Indicates values of flags of the message.</param>
        /// <param name="internalDate">Indicates value of the internal date of the message.</param>
        /// <param name="callback">A delegate instance that must be called when this act completes.</param>
        /// <param name="userState">A user-defined state object that must be passed to the callback method.</param>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            // This overload passes null keywords.
            return UploadRawMessageAsync(folder, input, flags, internalDate, null, callback, userState);
        }

        #endregion


    }
}
