using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    public partial class Scp : ISecureShellClient
    {
        #region Private members

        private bool _wasConnected = false;

        #endregion

        #region Connect/Disconnect

        private void ValidateServerNameAndPort(ref string serverName, int serverPort)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }
            serverName = serverName.Trim();
            if (serverName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "serverName");
            }
            if (!ProxySocket.IsValidHostName(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", "serverName");
            }
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Argument is out of range of valid values.");
            }
        }

        internal void ConnectInternal(string serverName, int serverPort, SecureShellConfig config)
        {
            ValidateServerNameAndPort(ref serverName, serverPort);
            ConnectWithRebirthing(serverName, serverPort, config, null);
        }

        void IRemoteFileSystem.Connect(params object[] parameters)
        {
            if (parameters == null)
            {
                throw new SftpException("Not connected to the server.");
            }

            string serverName = null;
            int serverPort = DefaultPort;
            SecureShellConfig config = null;
            try
            {
                serverName = (string)parameters[0];
                if (parameters.Length >= 2)
                {
                    serverPort = (int)parameters[1];
                }
                if (parameters.Length == 3)
                {
                    config = (SecureShellConfig)parameters[2];
                }
                else if (parameters.Length > 3)
                {
                    throw new ArgumentException("Wrong connection parameters. Please see parameters of other Connect methods.", "parameters");
                }
            }
            catch
            {
                throw new ArgumentException("Wrong connection parameters. Please see parameters of other Connect methods.", "parameters");
            }

            ConnectInternal(serverName, serverPort, config);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Methods/Connect/*' />
        ///
        public void Connect(string serverName)
        {
            ConnectInternal(serverName, DefaultPort, _config);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Methods/Connect/*' />
        ///
        public void Connect(string serverName, int serverPort)
        {
            ConnectInternal(serverName, serverPort, _config);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Methods/Disconnect/*' />
        public void Disconnect()
        {
            DisconnectInternal(null);
        }

        private void DisconnectInternal(AsyncOperation asyncOp)
        {
            lock (_synchObject)
            {
                CloseConnectionAfterEncounterSocketException(true, asyncOp);
            }
        }

        #endregion

        #region Connect async version.

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ConnectAsync/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public event AsyncCompletedEventHandler ConnectCompleted;

        /// <exclude/>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ConnectCompleted != null) ConnectCompleted(sender, e);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ConnectAsync/*' />
        ///
        public Task ConnectAsync(string serverName, int serverPort, object userState = null)
        {
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }

        #endregion

        #region Disconnect async version.

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/DisconnectAsync/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event AsyncCompletedEventHandler DisconnectCompleted;

        /// <exclude/>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (DisconnectCompleted != null) DisconnectCompleted(sender, e);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/DisconnectAsync/*' />
        public Task DisconnectAsync(object userState = null)
        {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }

        #endregion

        #region SSH connection reused from the other NetClient instance

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnection/*' />
        ///
        public void ReuseConnection(SecureShellConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (!connection.IsAuthenticated)
            {
                throw new InvalidOperationException("Not authenticated to the server.");
            }

            SetConnection(connection, null);
        }

        /// <summary>
        /// Cancels the operation associated with the given user state.
        /// </summary>
        public override bool Cancel(object userState)
        {
            if (_state == RemoteFileSystemState.Connecting)
            {
                Disconnect();
            }

            return base.Cancel(userState);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnection/*' />
        ///
        public void ReuseConnection(ISecureShellClient sshClient)
        {
            if (sshClient == null)
            {
                throw new ArgumentNullException("sshClient");
            }
            if (!sshClient.IsAuthenticated)
            {
                throw new InvalidOperationException("Not authenticated to the server.");
            }

            SetConnection(sshClient.Connection, null);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnectionAsync/*' />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event AsyncCompletedEventHandler ReuseConnectionCompleted;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected virtual void OnReuseConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ReuseConnectionCompleted != null) ReuseConnectionCompleted(sender, e);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnectionAsync/*' />
        public Task ReuseConnectionAsync(SecureShellConnection connection, object userState = null)
        {
            return ReuseConnectionAsync(connection, OnReuseConnectionCompleted, userState);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnectionAsync/*' />
        public Task ReuseConnectionAsync(ISecureShellClient sshClient, AsyncCompletedEventHandler callback,
            object userState = null)
        {
            if (sshClient == null)
            {
                throw new ArgumentNullException("sshClient");
            }
            if (!sshClient.IsAuthenticated)
            {
                throw new InvalidOperationException("Not authenticated to the server.");
            }

            return ReuseConnectionAsync(sshClient.Connection, callback, userState);
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='NetDoc/Methods/ReuseConnectionAsync/*' />
        public Task ReuseConnectionAsync(ISecureShellClient sshClient, object userState = null)
        {
            return ReuseConnectionAsync(sshClient, OnReuseConnectionCompleted, userState);
        }
        #endregion

        #region Implementation of ISecureShellClient

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Properties/PropertyServerId/*' />
        public string ServerId
        {
            get { return _connection.ServerIdentification; }
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Properties/PropertyServerBrand/*' />
        public SftpServerBrand ServerBrand
        {
            get { return m_serverBrand; }
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Properties/PropertyHostKey/*' />
        public string HostKey
        {
            get
            {
                lock (_synchObject)
                {
                    if (_connection == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return _connection.Fingerprint.ToString();
                }
            }
        }

        /// <include file='..\..\Common\ConnectionDoc.xml' path='FtpServer/Properties/PropertyConnection/*' />
        /// <exception cref='T:System.ArgumentNullException'>
        ///   <para>
        ///      value is null.
        ///   </para>
        /// </exception>
        ///
        public SecureShellConnection Connection
        {
            get
            {
                lock (_synchObject)
                {
                    if (_connection == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    return _connection;
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (!value.IsAuthenticated)
                {
                    throw new InvalidOperationException("Not authenticated to the server.");
                }

                SetConnection(value, null);
            }
        }

        #endregion

        #region Password change

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/ChangePassword/*' />
        ///
        public SecureShellChangePasswordResult ChangePassword(string userName, string oldPassword, string newPassword)
        {
            CheckConnected();

            return _connection.ChangePassword(userName, oldPassword, newPassword);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/ChangePasswordAsync/*' />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted;

        /// <exclude/>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnChangePasswordCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
        {
            if (ChangePasswordCompleted != null) ChangePasswordCompleted(sender, e);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/ChangePasswordAsync/*' />
        public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword,
            string newPassword, object userState = null)
        {
            return ChangePasswordAsync(userName, oldPassword, newPassword, OnChangePasswordCompleted, userState);
        }

        #endregion

        #region Authenticate sync version.

        void IRemoteFileSystem.Authenticate(params object[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            string userName = parameters[0] as string;
            string password, passwordOrPrivateKeyFile;
            Stream inputStream;
            string passphrase;
            SecureShellPrivateKey privateKey;
            KeyboardInteractiveAuthenticationEventHandler handler;
            if (parameters.Length == 2)
            {
                password = parameters[1] as string;
                handler = parameters[1] as KeyboardInteractiveAuthenticationEventHandler;
                privateKey = parameters[1] as SecureShellPrivateKey;
                InternalAuthenticate(userName, password, privateKey, handler, null);
                return;
            }
            else if (parameters.Length == 3)
            {
                passwordOrPrivateKeyFile = parameters[1] as string;
                inputStream = parameters[1] as Stream;
                password = parameters[1] as string;
                passphrase = parameters[2] as string;
                privateKey = parameters[2] as SecureShellPrivateKey;
                handler = parameters[2] as KeyboardInteractiveAuthenticationEventHandler;
                if (privateKey != null || handler != null)
                {
                    InternalAuthenticate(userName, password, privateKey, handler, null);
                    return;
                }
                else if (inputStream != null)
                {
                    Authenticate(userName, inputStream, passphrase);
                    return;
                }
                else
                {
                    Authenticate(userName, passwordOrPrivateKeyFile, passphrase);
                    return;
                }
            }
            else if (parameters.Length == 4)
            {
                password = parameters[1] as string;
                passwordOrPrivateKeyFile = parameters[2] as string;
                inputStream = parameters[2] as Stream;
                privateKey = parameters[2] as SecureShellPrivateKey;
                passphrase = parameters[3] as string;
                handler = parameters[3] as KeyboardInteractiveAuthenticationEventHandler;
                if (privateKey != null)
                {
                    InternalAuthenticate(userName, password, privateKey, handler, null);
                    return;
                }
                else if (inputStream != null)
                {
                    Authenticate(userName, password, inputStream, passphrase);
                    return;
                }
                else
                {
                    Authenticate(userName, password, passwordOrPrivateKeyFile, passphrase);
                    return;
                }
            }
            throw new ArgumentException("Wrong authentication parameters. Please see parameters of other Authenticate methods.", "parameters");
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        public void Authenticate(string userName, string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            InternalAuthenticate(userName, password, null, null, null);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='keyboardInteractiveAuthenticationHandler'>
        /// Keyboard-interactive authentication handler.
        /// </param>
        ///
        public void Authenticate(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            Authenticate(userName, (string)null, keyboardInteractiveAuthenticationHandler);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='keyboardInteractiveAuthenticationHandler'>
        /// Keyboard-interactive authentication handler.
        /// </param>
        ///
        public void Authenticate(string userName, string password,
            KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            if (keyboardInteractiveAuthenticationHandler == null)
            {
                throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");
            }

            InternalAuthenticate(userName, password, null, keyboardInteractiveAuthenticationHandler, null);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='privateKeyFilePath'>
        /// Private key file path.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public void Authenticate(string userName, string privateKeyFilePath, string passphrase)
        {
            if (privateKeyFilePath == null)
            {
                throw new ArgumentNullException("privateKeyFilePath");
            }

            Authenticate(userName, (string)null, privateKeyFilePath, passphrase);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='privateKeyStream'>
        /// Stream of private key file.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public void Authenticate(string userName, Stream privateKeyStream, string passphrase)
        {
            if (privateKeyStream == null)
            {
                throw new ArgumentNullException("privateKeyStream");
            }

            Authenticate(userName, (string)null, privateKeyStream, passphrase);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='privateKeyFilePath'>
        /// Private key file path.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public void Authenticate(string userName, string password, string privateKeyFilePath, string passphrase)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (password == null && privateKeyFilePath == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }

            SecureShellPrivateKey privateKey =
                (privateKeyFilePath != null ? new SecureShellPrivateKey(privateKeyFilePath, passphrase) : null);
            InternalAuthenticate(userName, password, privateKey, null, null);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='privateKeyStream'>
        /// Stream of private key file.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public void Authenticate(string userName, string password, Stream privateKeyStream, string passphrase)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (password == null && privateKeyStream == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }

            SecureShellPrivateKey privateKey = (privateKeyStream != null ? new SecureShellPrivateKey(privateKeyStream, passphrase) : null);
            InternalAuthenticate(userName, password, privateKey, null, null);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='privateKey'>
        /// Private key.
        /// </param>
        public void Authenticate(string userName, SecureShellPrivateKey privateKey)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (privateKey == null)
            {
                throw new ArgumentNullException("privateKey");
            }

            InternalAuthenticate(userName, null, privateKey, null, null);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='FtpServer/Methods/Authenticate/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='privateKey'>
        /// Private key.
        /// </param>
        public void Authenticate(string userName, string password, SecureShellPrivateKey privateKey)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (password == null && privateKey == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }

            InternalAuthenticate(userName, password, privateKey, null, null);
        }
        #endregion

        #region Authenticate async version.

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event AsyncCompletedEventHandler AuthenticateCompleted;

        /// <exclude/>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (AuthenticateCompleted != null) AuthenticateCompleted(sender, e);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='keyboardInteractiveAuthenticationHandler'>
        /// Keyboard-interactive authentication handler.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, string password,
            KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler,
            object userState = null)
        {
            return AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler,
                OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='keyboardInteractiveAuthenticationHandler'>
        /// Keyboard-interactive authentication handler.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName,
            KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler,
            AsyncCompletedEventHandler callback, object userState = null)
        {
            return AuthenticateAsync(userName, (string)null, keyboardInteractiveAuthenticationHandler, callback, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='keyboardInteractiveAuthenticationHandler'>
        /// Keyboard-interactive authentication handler.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName,
            KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler,
            object userState = null)
        {
            return AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler,
                OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='privateKey'>
        /// Private key.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey,
            object userState = null)
        {
            return AuthenticateAsync(userName, password, privateKey, OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='privateKey'>
        /// Private key.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState = null)
        {
            return AuthenticateAsync(userName, privateKey, OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='privateKeyFilePath'>
        /// Private key file path.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase,
            AsyncCompletedEventHandler callback, object userState = null)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (password == null && privateKeyFilePath == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }

            return AuthenticateAsync(userName, password,
                (privateKeyFilePath != null ? new SecureShellPrivateKey(privateKeyFilePath, passphrase) : null),
                callback, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='privateKeyFilePath'>
        /// Private key file path.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase,
            object userState = null)
        {
            return AuthenticateAsync(userName, password, privateKeyFilePath, passphrase,
                OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method, this parameter can be null.
        /// </param>
        /// <param name='privateKeyStream'>
        /// Stream of private key file.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream,
            string passphrase, AsyncCompletedEventHandler callback, object userState = null)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            else if (userName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "userName");
            }
            else if (password == null && privateKeyStream == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }

            return AuthenticateAsync(userName, password,
                (privateKeyStream != null ? new SecureShellPrivateKey(privateKeyStream, passphrase) : null),
                callback, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password. If primary authentication method is set to public key method,
        /// this parameter can be null.
        /// </param>
        /// <param name='privateKeyStream'>
        /// Stream of private key file.
        /// </param>
        /// <param name='passphrase'>
        /// Passphrase. If the private key is not encrypted, this parameter will be ignored. 
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream,
            string passphrase, object userState = null)
        {
            return AuthenticateAsync(userName, password, privateKeyStream, passphrase, OnAuthenticateCompleted, userState);
        }

        /// <include file='..\..\Common\SshDoc.xml' path='NetDoc/Methods/AuthenticateAsync/*' />
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        ///
        public Task AuthenticateAsync(string userName, string password, object userState = null)
        {
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region Session events

        /// <summary>
        /// Occurs when the server sends a banner message.
        /// </summary>
        public event EventHandler<BannerEventArgs> Banner;

        /// <summary>
        /// Raises the <see cref="Banner"/> event.
        /// </summary>
        protected virtual void OnBanner(object sender, BannerEventArgs e)
        {
            if (Banner != null) Banner(this, e);
        }

        /// <summary>
        /// Occurs when the host key of the server is to be verified.
        /// </summary>
        public event EventHandler<HostKeyVerifyingEventArgs> HostKeyVerifying;

        /// <summary>
        /// Raises the <see cref="HostKeyVerifying"/> event. The host key is accepted when no handler is attached.
        /// </summary>
        protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e)
        {
            if (HostKeyVerifying != null)
            {
                HostKeyVerifying(this, e);
                return;
            }

            e.Accept = true;
        }

        /// <summary>
        /// Occurs when the server requests keyboard-interactive authentication.
        /// </summary>
        public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication;

        /// <summary>
        /// Raises the <see cref="KeyboardInteractiveAuthentication"/> event.
        /// </summary>
        protected virtual void OnKeyboardInteractiveAuthentication(object sender, KeyboardInteractiveAuthenticationEventArgs e)
        {
            if (KeyboardInteractiveAuthentication != null)
            {
                KeyboardInteractiveAuthentication(this, e);
                return;
            }

            e.Ignore();
        }

        /// <summary>
        /// Occurs when the server requests a password change.
        /// </summary>
        public event EventHandler<PasswordChangeRequestEventArgs> PasswordChangeRequest;

        /// <summary>
        /// Raises the <see cref="PasswordChangeRequest"/> event.
        /// </summary>
        protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e)
        {
            if (PasswordChangeRequest != null) PasswordChangeRequest(this, e);
        }

        /// <summary>
        /// Occurs when a command response is received.
        /// </summary>
        public event EventHandler<CommandResponseEventArgs> CommandResponse;

        /// <summary>
        /// Occurs when the state of the object changes.
        /// </summary>
        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged;

        #endregion

        #region Proxy and lifetime

        /// <summary>
        /// Gets or sets the proxy used when connecting to the server.
        /// </summary>
        public WebProxyEx Proxy
        {
            get
            {
                lock (_synchObject)
                {
                    if (_proxy == null)
                    {
                        _proxy = new WebProxyEx();
                    }
                    return _proxy;
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                lock (_synchObject)
                {
                    _proxy = value;
                }
            }
        }

        /// <exclude/>
        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            _fileSystemEnsured = FileSystem.ConnectAndAuthenticate(this, conn, authn);
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (_synchObject)
            {
                if (_state != RemoteFileSystemState.Disposed)
                {
                    _state = RemoteFileSystemState.Disposed;
                }
            }

            if (disposing && _disconnectRequired)
            {
                SecureShellConnection saveConnection = _connection;
                if (saveConnection != null)
                {
                    saveConnection.Dispose();
                }
            }

            CloseConnection();
            base.Dispose(disposing);
        }

        #endregion
    }
}
