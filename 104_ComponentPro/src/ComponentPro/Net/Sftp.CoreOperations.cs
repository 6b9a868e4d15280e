using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
#if !PORTABLE
using System.Xml.Serialization;
#endif
using System.Security;

using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System.Threading.Tasks;
using System.ComponentModel;


// ReSharper disable CheckNamespace

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides secure Sftp access functionality.
    /// </summary>
    public partial class Sftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        #region Private members (not for external use)

        internal SftpFileInfo GetSftpFileInfo(string path, bool resolveLinks, bool allowMissing, bool usePathAsName, AsyncOperation asyncOperation)
        {
            c_NW session;
            bool resolve;
            string name;
            c_QW entryInfo;
            SftpFileInfo fileInfo;

            lock (c_YDB)
            {
                c_LTG();
                session = c_L5F;
                path = c_LWF(path, true);
            }

            try
            {
                resolve = resolveLinks || !(c_SYG == c_OX.D);
                name = usePathAsName ? path : null;
                fileInfo = session.c_CZG(path, allowMissing, resolveLinks, resolve, c_HW.O, out entryInfo, c_XAG, name, asyncOperation);
                if (fileInfo != null)
                {
                    if (c_SYG == c_OX.D || c_SYG == c_OX.E || c_SYG == c_OX.J)
                        fileInfo.c_ZXG(c_SYG);
                }

                return fileInfo;
            }

            catch (SocketException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (SecureShellException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (Exception _ex)

            {
                c_NOE(_ex);
                throw;
            }
        }

        private void SetAttributesCore(string path, SftpFileAttributes attributes, AsyncOperation asyncOperation)
        {
            c_NW session;

            lock (c_YDB)
            {
                c_LTG();
                session = c_L5F;
                path = GetAbsolutePath(path);
            }

            try
            {
                session.c_XZG(path, attributes, asyncOperation);
            }

            catch (SocketException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (SecureShellException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (Exception _ex)

            {
                c_NOE(_ex);
                throw;
            }
        }

        internal void SetLastWriteTimeCore(string path, DateTime lastWriteTime, AsyncOperation asyncOperation)
        {
            c_NW session;

            lock (c_YDB)
            {
                c_LTG();
                session = c_L5F;
                path = GetAbsolutePath(path);
            }

            try
            {
                var attributes = new SftpFileAttributes();
                attributes.LastWriteTime = lastWriteTime;
                session.c_XZG(path, attributes, asyncOperation);
            }

            catch (SocketException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (SecureShellException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (Exception _ex)

            {
                c_NOE(_ex);
                throw;
            }
        }

        internal Stream OpenStreamCore(string path, c_NX mode, AsyncOperation asyncOperation)
        {
            c_NW session;

            lock (c_YDB)
            {
                c_LTG();
                session = c_L5F;
                path = GetAbsolutePath(path);
            }

            try
            {
                bool enableWorkaround = false;
                if ((mode & c_NX.D) != 0)
                {
                    switch (c_SYG)
                    {
                        case c_OX.O:
                            mode &= ~c_NX.D;
                            enableWorkaround = true;
                            break;
                        case c_OX.N:
                            break;
                        case c_OX.B:
                        case c_OX.C:
                        case c_OX.L:
                            enableWorkaround = true;
                            break;
                    }
                }

                var handle = session.c_A0G(path, mode, true, asyncOperation);
                var stream = new c_PX(session, handle, mode);
                if (enableWorkaround)
                    stream.c_B0G();
                return stream;
            }

            catch (SocketException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (SecureShellException _ex)
            {
                throw c_TYG(_ex, asyncOperation);
            }
            catch (Exception _ex)

            {
                c_NOE(_ex);
                throw;
            }
        }

        private Stream OpenStreamAndTruncate(string path, c_NX mode, bool truncate, AsyncOperation asyncOperation)
        {
            var stream = OpenStreamCore(path, mode, asyncOperation);
            if (truncate)
            {
                if (c_SYG == c_OX.G || c_SYG == c_OX.C || c_SYG == c_OX.L)
                {
                    stream.Close();
                    stream = OpenStreamCore(path, mode | c_NX.E | c_NX.F, asyncOperation);
                }
                else
                {
                    try
                    {
                        stream.SetLength(0L);
                    }
                    catch (SftpException __ex)
                    {
                        if (__ex.Status == SftpExceptionStatus.ProtocolError)
                            stream.Close();

                        throw;
                    }
                }
            }

            return stream;
        }

        internal override string c_BHF(AsyncOperation asyncOperation)
        {
            return c_WSG;
        }

        internal bool FileExistsCore(string path, AsyncOperation asyncOperation)
        {
            SftpFileInfo info = GetSftpFileInfo(path, false, true, false, asyncOperation);
            if ((info == null))
                return false;
            if (info.IsFile)
                return true;
            return false;
        }

        internal bool DirectoryExistsCore(string path, AsyncOperation asyncOperation)
        {
            SftpFileInfo info = GetSftpFileInfo(path, false, true, false, asyncOperation);
            if ((info == null))
            {
                if (c_SYG == c_OX.P && !c_VWG)
                {
                    c_DSC(TraceEventType.Verbose, c_CE.O, "Trying SSH_FXP_STAT problem workaround.");
                    c_QW entryInfo;
                    var handle = c_L5F.c_AZG(path, false, out entryInfo, asyncOperation);
                    if (handle == null)
                        return false;
                    c_L5F.c_ZUB(handle, false, asyncOperation);
                    return true;
                }
                return false;
            }
            if (info.IsDirectory)
                return true;
            return false;
        }

        private SftpException CreateOperationFailedException(string message, Exception innerException)
        {
            return new SftpException(message, innerException, SftpExceptionStatus.OperationFailed);
        }

        internal void RestoreFilePropertiesCore(string path, AbstractFileInfo sourceFile, AsyncOperation asyncOperation)
        {
            if (RestoreFileProperties)
            {
                SftpFileAttributes attributes = new SftpFileAttributes();
                var timeDifference = c_BUF(sourceFile.FileSystem, this);
                if (!(sourceFile.LastWriteTime == DateTime.MinValue))
                    attributes.LastWriteTime = sourceFile.LastWriteTime + timeDifference;

                if (!(sourceFile.CreationTime == DateTime.MinValue))
                    attributes.CreationTime = sourceFile.CreationTime + timeDifference;

                if (attributes.c_ZJA != 0)
                {
                    try
                    {
                        c_YSG(path, attributes, asyncOperation);
                    }
                    catch (Exception __ex)
                    {
                        c_DSC(TraceEventType.Verbose, c_CE.O, "The '{0}' operation is not supported.. Error: " + __ex.Message, "SetAttributes");
                    }
                }
            }
        }

        private Stream OpenReadStreamCore(string path, SeekOrigin origin, long offset, AsyncOperation asyncOperation)
        {
            var stream = OpenStreamCore(path, c_NX.B, asyncOperation);
            stream.Seek(offset, origin);
            return stream;
        }

        private Stream OpenWriteStreamCore(string path, SeekOrigin origin, long offset, AsyncOperation asyncOperation)
        {
            var mode = c_NX.C | c_NX.E;
            if (origin != SeekOrigin.End && offset == 0)
                mode |= c_NX.F;
            var stream = OpenStreamCore(path, mode, asyncOperation);
            stream.Seek(offset, origin);
            return stream;
        }

        private void Initialize()
        {
            ComponentPro.Licensing.Sftp.UltimateLicenseManager.c_MFA();
            c_J.c_KCA();

            c_V2A = new SecureShellConfig();
            c_BRA();
        }

        #endregion Private members (not for external use)

        #region Connecting/Disconnecting

        /// <summary>
        /// Calculates the checksum of the specified file.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string GetFileChecksum(FileChecksumType type, string path)
        {
            return base.GetFileChecksum(type, path);
        }

        /// <summary>
        /// Occurs after a checksum operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<string> GetFileChecksumCompleted
        {
            add
            {
                var currentHandler2 = bl;
                ExtendedAsyncCompletedEventHandler<string> assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bl, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
            remove
            {
                var currentHandler2 = bl;
                ExtendedAsyncCompletedEventHandler<string> assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bl, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <param name="offset">no need value</param>
        /// <param name="length">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.Tasks.Task<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <param name="offset">no need value</param>
        /// <param name="count">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetFileChecksum(FileChecksumType type, string path, long offset, long count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <param name="offset">no need value</param>
        /// <param name="length">no need value</param>
        /// <param name="userState">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.Tasks.Task<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <param name="callback">no need value</param>
        /// <param name="userState">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.Tasks.Task<string> GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <param name="userState">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.Tasks.Task<string> GetFileChecksumAsync(FileChecksumType type, string path, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="type">no need value</param>
        /// <param name="path">no need value</param>
        /// <exception cref="System.NotSupportedException"></exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.Tasks.Task<string> GetFileChecksumAsync(FileChecksumType type, string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>Releases all resources held by this instance.</summary>
        /// <param name="disposing">If true, releases managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            RemoteFileSystemState state;

            lock (c_YDB)
            {
                state = c_ZEA;
                if (state != RemoteFileSystemState.Disposing)
                    c_ZEA = RemoteFileSystemState.Disposing;
            }

            if (disposing && c_HTG)
            {
                SecureShellConnection connection = c_KLE;
                if (connection != null)
                    connection.Dispose();
            }

            c_BRA();

            base.Dispose(disposing);
        }

        private void ValidateServerAddress(ref string serverName, int serverPort)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");

            serverName = serverName.Trim();
            if (serverName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "serverName");

            if (!c_LD.c_NYB(serverName))
                throw new ArgumentException("Hostname is invalid.", "serverName");

            if (serverPort < 1 || serverPort > 65535)
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Argument is out of range of valid values.");
        }

        internal void ConnectCore(string serverName, int serverPort, SecureShellConfig config)
        {
            ValidateServerAddress(ref serverName, serverPort);
            c_QEG(serverName, serverPort, config, c_KAA);
        }

        void IRemoteFileSystem.Connect(params object[] parameters)
        {
            if (parameters == null)
                throw new SftpException("Not connected to the server.");

            if (parameters.Length != 2 && parameters.Length != 3)
                throw new ArgumentException("Wrong connection parameters. This method is intentionally for internal use only. Please use other Connect methods.", "parameters");

            string serverName;
            int serverPort;
            SecureShellConfig config;
            try
            {
                serverName = (string)parameters[0];
                serverPort = (int)parameters[1];
                config = parameters.Length == 3 ? (SecureShellConfig)parameters[2] : null;
            }
            catch
            {
                throw new ArgumentException("Wrong connection parameters. This method is intentionally for internal use only. Please use other Connect methods.", "parameters");
            }

            ConnectCore(serverName, serverPort, config);
        }

        /// <summary>
        /// Connects to the specified SFTP host.
        /// </summary>
        /// <param name="serverName">A string that contains the DNS name of host used for Sftp connection.</param>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null.</exception>
        /// <exception cref="ArgumentException">Any of the specified values are invalid.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A connection attempt failed because the host did not properly respond after a period of time or established connection failed because connected host has failed to respond.</exception>
        /// <exception cref="NameResolutionException">An error is encountered when resolving the address.</exception>
        public void Connect(string serverName)
        {
            ConnectCore(serverName, DefaultPort, c_V2A);
        }

        /// <summary>
        /// Connects to the specified SFTP host.
        /// </summary>
        /// <param name="serverName">A string that contains the DNS name of host used for Sftp connection.</param>
        /// <param name="serverPort">
        /// The port to connect to the host.
        /// The default TCP port is 22.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null.</exception>
        /// <exception cref="ArgumentException">Any of the specified values are invalid.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A connection attempt failed because the host did not properly respond after a period of time or established connection failed because connected host has failed to respond.</exception>
        /// <exception cref="NameResolutionException">An error is encountered when resolving the address.</exception>
        public void Connect(string serverName, int serverPort)
        {
            ConnectCore(serverName, serverPort, c_V2A);
        }

        /// <summary>
        /// Disconnects from Sftp host.
        /// </summary>
        public void Disconnect()
        {
            c_HFG(c_KAA);
        }

        /// <summary>
        /// Sends a keep-alive (NoOp) message to the server with Want-Reply set to true and waits for response.
        /// </summary>
        /// <exception cref="System.Net.Sockets.SocketException">A connection attempt failed because the host did not properly respond after a period of time or established connection failed because connected host has failed to respond.</exception>
        /// <exception cref="NameResolutionException">An error is encountered when resolving the address.</exception>
        public void KeepAlive()
        {
            c_USG(c_KAA);
        }

        private void KeepAliveCore(AsyncOperation asyncOperation)
        {
            SecureShellConnection connection;

            lock (c_YDB)
            {
                c_JAG();
                connection = c_KLE;
            }

            if (connection != null)
                connection.KeepAlive();
        }

        /// <summary>
        /// Changes the user's password in the server.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="oldPassword">The old password of the specified user.</param>
        /// <param name="newPassword">The new password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Invalid operation was attempted.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public SecureShellChangePasswordResult ChangePassword(string userName, string oldPassword, string newPassword)
        {
            c_JAG();
            return c_KLE.ChangePassword(userName, oldPassword, newPassword);
        }

        void IRemoteFileSystem.Authenticate(params object[] parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            if (parameters.Length == 4)
            {
                string userName, password;
                SecureShellPrivateKey privateKey;
                KeyboardInteractiveAuthenticationEventHandler handler;
                try
                {
                    userName = (string)parameters[0];
                    password = (string)parameters[1];
                    privateKey = (SecureShellPrivateKey)parameters[2];
                    handler = (KeyboardInteractiveAuthenticationEventHandler)parameters[3];
                }
                catch
                {
                    throw new ArgumentException("There is 4 parameters. Parameter list must contain user name, password, an instance of the SecureShellPrivateKey (can be null), and a KeyboardInteractiveAuthenticationEventHandler delegate (can be null).", "parameters");
                }

                c_QTG(userName, password, privateKey, handler, c_KAA);
            }
            else
                throw new ArgumentException("Parameter list must have 1 or 4 parameters. If there is one parameter, the first parameter should be an instance of the GssApiAuthenticationSettings class. If there is 4 parameters, parameter list must contain user name, password, an instance of the SecureShellPrivateKey (can be null), and a KeyboardInteractiveAuthenticationEventHandler delegate (can be null).");
        }

        /// <summary>
        /// Authenticates the user by password.
        /// If the authentication using <paramref name="userName"/> and <paramref name="password"/>
        /// succeeds, user will be authenticated.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Authentication was failed.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public void Authenticate(string userName, string password)
        {
            if (password == null)
                throw new ArgumentNullException("password");

            c_QTG(userName, password, null, null, c_KAA);
        }

        /// <summary>
        /// Authenticates the user by performing a keyboard interactive authentication.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="T:KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="keyboardInteractiveAuthenticationHandler"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Authentication is disabled or specified authentication method is not supported on SSH2.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public void Authenticate(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            Authenticate(userName, null, keyboardInteractiveAuthenticationHandler);
        }

        /// <summary>
        /// Authenticates the user by password and performs a keyboard interactive authentication if password is not accepted by the server.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="T:KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="keyboardInteractiveAuthenticationHandler"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Authentication is disabled or specified authentication method is not supported on SSH2.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public void Authenticate(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");

            if (keyboardInteractiveAuthenticationHandler == null)
                throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");

            c_QTG(userName, password, null, keyboardInteractiveAuthenticationHandler, c_KAA);
        }

        /// <summary>
        /// Authenticates the user by public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="privateKey">An instance of the <see cref="T:SecureShellPrivateKey"/> class.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/>, <paramref name="privateKey"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Authentication is disabled or specified authentication method is not supported on SSH2.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public void Authenticate(string userName, SecureShellPrivateKey privateKey)
        {
            if (privateKey == null)
                throw new ArgumentNullException("privateKey");

            c_QTG(userName, null, privateKey, null, c_KAA);
        }

        /// <summary>
        /// Authenticates the user by password and public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <param name="privateKey">An instance of the <see cref="T:SecureShellPrivateKey"/> class.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="password"/> and <paramref name="privateKey"/> both are null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Authentication is disabled or specified authentication method is not supported on SSH2.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellAuthenticationException">An authentication related error has occurred.</exception>
        public void Authenticate(string userName, string password, SecureShellPrivateKey privateKey)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");

            if (password == null && privateKey == null)
                throw new ArgumentException("Either private key or password must be specified.");

            c_QTG(userName, password, privateKey, null, c_KAA);
        }

        /// <summary>
        /// Reuses the specified SecureShellConnection object which contains a valid SSH session.
        /// </summary>
        /// <param name="connection">The connection to be reused.</param>
        /// <exception cref="ArgumentNullException"><paramref name="connection"/> is null.</exception>
        /// <exception cref="InvalidOperationException">Not connected, or not authenticated to the server.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellException">A proprietary SecureBlackbox exception has occurred.</exception>
        /// <remarks>
        /// <para>
        /// After reusing a connection, the reused connection object will have and should only have sftp session.
        /// Other sessions, such as shell, command or port forwardings in this object will be disconnected.
        /// </para>
        /// </remarks>
        public void ReuseConnection(SecureShellConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (!connection.IsAuthenticated)
                throw new InvalidOperationException("Not authenticated to the server.");

            c_LVG(connection, c_KAA);
        }

        /// <summary>
        /// Reuses the SecureShellConnection object of the specified <see cref="ISecureShellClient"/> implementor which contains a valid SSH session.
        /// </summary>
        /// <param name="sshClient">The object from which the SecureShellConnection object is reused.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sshClient"/> is null.</exception>
        /// <exception cref="InvalidOperationException">Not connected, or not authenticated to the server.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellException">A proprietary SecureBlackbox exception has occurred.</exception>
        /// <remarks>
        /// <para>
        /// After reusing a connection, the reused connection object will have and should only have sftp session.
        /// Other sessions, such as shell, command or port forwardings in this object will be disconnected.
        /// </para>
        /// </remarks>
        public void ReuseConnection(ISecureShellClient sshClient)
        {
            if (sshClient == null)
                throw new ArgumentNullException("sshClient");

            if (!sshClient.IsAuthenticated)
                throw new InvalidOperationException("Not authenticated to the server.");

            c_LVG(sshClient.Connection, c_KAA);
        }

        /// <summary>
        /// Gets a string that contains server identification of a secure shell host.
        /// </summary>
        /// <value>String that contains server identification of a secure shell host.</value>
        /// <remarks>
        /// Secure shell host servers may provide server identification string in the form
        /// "SSH-protoversion-softwareversion SP comments", where SP is a space character.
        /// For more information, see RFC 4253.
        /// </remarks>
        public string ServerId
        {
            get
            {
                return c_KLE.ServerIdentification;
            }
        }

        /// <summary>
        /// Gets a string that represents a Base 64 encoded finger print
        /// or a printable ASCII string representation of the server's host key.
        /// </summary>
        /// <value>String that contains a Base 64 encoded finger print
        /// of the secure shell host's key.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public string HostKey
        {
            get
            {
                string p;
                lock (c_YDB)
                {
                    if (c_KLE == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    p = c_KLE.Fingerprint.ToString();
                }

                return p;
            }
        }

        /// <summary>
        /// Gets or sets an instance of the SecureShellConnection object that provides secure shell connection.
        /// </summary>
        /// <value>An instance of the SecureShellConnection class.</value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">Object is disposed.</exception>
        /// <exception cref="InvalidOperationException">Not authenticated to the server, or the specified connection is already in user.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">A socket related error has occurred.</exception>
        /// <exception cref="SecureShellException">A proprietary SecureBlackbox exception has occurred.</exception>
        public SecureShellConnection Connection
        {
            get
            {
                lock (c_YDB)
                {
                    if (c_KLE == null)
                        throw new InvalidOperationException("Not connected to the server.");

                    return c_KLE;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (!value.IsAuthenticated)
                    throw new InvalidOperationException("Not authenticated to the server.");

                c_LVG(value, c_KAA);
            }
        }


        #endregion Connecting/Disconnecting

        internal override AsyncOperation c_KAA
        {
            get { return c_PHA; }
            set
            {
                if (c_KLE != null)
                    c_KLE.c_PHA = value;
                c_PHA = value;
            }
        }

        #region Asynchronous Operations

        #region Change Password Operation

        /// <summary>
        /// Occurs after a <see cref="ChangePasswordAsync(string,string,string)"/> operation completes.
        /// </summary>
        [Description("Occurs after a ChangePasswordAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted
        {
            add
            {
                var currentHandler2 = bm;
                ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Combine(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bm, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
            remove
            {
                var currentHandler2 = bm;
                ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Remove(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bm, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the <see cref="ChangePasswordCompleted" /> event.
        /// </summary>
        /// <param name="sender">The message source.</param>
        /// <param name="e">
        /// An <see cref="ExtendedAsyncCompletedEventArgs{SecureShellChangePasswordResult}" /> containing event data.
        /// </param>
        protected virtual void OnChangePasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
        {
            var changePasswordCompleted = bm;
            if (changePasswordCompleted != null)
                changePasswordCompleted(sender, e);
        }

        /// <summary>
        /// Changes the user's password in the server (compliant with SSH 1.3+ only).
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="oldPassword">The old password of the specified user.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="callback">An asynchronous completion callback.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task object you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState)
        {
            return c_A.c_FBA<SecureShellChangePasswordResult>(this, callback, userState, c_XAA, (int)c_VAA.P, new object[] { userName, oldPassword, newPassword });
        }

        /// <summary>
        /// Changes the user's password in the server (compliant with SSH 1.3+ only).
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="oldPassword">The old password of the specified user.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task object you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, object userState)
        {
            return ChangePasswordAsync(userName, oldPassword, newPassword, OnChangePasswordCompleted, userState);
        }

        /// <summary>
        /// Changes the user's password in the server (compliant with SSH 1.3+ only).
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="oldPassword">The old password of the specified user.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>a Task object you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword)
        {
            return ChangePasswordAsync(userName, oldPassword, newPassword, OnChangePasswordCompleted, null);
        }

        #endregion Change Password Operation

        #region Authenticate By Password Or Keyboard Interactive Operation

        /// <summary>
        /// Occurs after a <see cref="AuthenticateAsync(string,string,KeyboardInteractiveAuthenticationEventHandler,AsyncCompletedEventHandler,object)"/> operation completes.
        /// </summary>
        [Description("Occurs after a AuthenticateAsync operation completes.")]
        public event AsyncCompletedEventHandler AuthenticateCompleted
        {
            add
            {
                var currentHandler2 = bn;
                AsyncCompletedEventHandler assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (AsyncCompletedEventHandler)Delegate.Combine(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bn, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
            remove
            {
                var currentHandler2 = bn;
                AsyncCompletedEventHandler assumedHandler;
                do
                {
                    assumedHandler = currentHandler2;
                    var newValue = (AsyncCompletedEventHandler)Delegate.Remove(assumedHandler, value);
                    currentHandler2 = Interlocked.CompareExchange(ref bn, newValue, assumedHandler);
                } while (currentHandler2 != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the <see cref="AuthenticateCompleted" /> event.
        /// </summary>
        /// <param name="sender">The message source.</param>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs" /> containing event data.</param>
        protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var authenticateCompleted = bn;
            if (authenticateCompleted != null)
                authenticateCompleted(sender, e);
        }

        /// <summary>
        /// Authenticates the user by performing a keyboard interactive authentication.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">The password.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <param name="callback">An asynchronous completion callback.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");

            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");

            if (keyboardInteractiveAuthenticationHandler == null)
                throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");

            return c_A.c_FBA(this, callback, userState, c_XAA, (int)c_VAA.Q, new object[] { userName, password, null, keyboardInteractiveAuthenticationHandler });
        }

        /// <summary>
        /// Authenticates the user by password and performs a keyboard interactive authentication if password is not accepted by the server.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">The password.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState)
        {
            return AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, userState);
        }

        /// <summary>
        /// Authenticates the user by password and performs a keyboard interactive authentication if password is not accepted by the server.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">The password.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            return AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, null);
        }

        /// <summary>
        /// Authenticates the user by performing a keyboard interactive authentication.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <param name="callback">An asynchronous completion callback.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState)
        {
            return AuthenticateAsync(userName, null, keyboardInteractiveAuthenticationHandler, callback, userState);
        }

        /// <summary>
        /// Authenticates the user by performing a keyboard interactive authentication.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState)
        {
            return AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, userState);
        }

        /// <summary>
        /// Authenticates the user by performing a keyboard interactive authentication.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">An instance of the <see cref="KeyboardInteractiveAuthenticationEventHandler"/> that is required to response the server to let SecureBlackbox know how to handle challenges from the server.</param>
        /// <returns>a Task that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            return AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, null);
        }

        #endregion Authenticate By Password Or Keyboard Interactive Operation

        #region Authenticate By Password Or Public Key Operation

        /// <summary>
        /// Authenticates the user by password and public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <param name="privateKey">An instance of the <see cref="SecureShellPrivateKey"/> class.</param>
        /// <param name="callback">An asynchronous completion callback.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task in that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");

            if (password == null && privateKey == null)
                throw new ArgumentException("Either private key or password must be specified.");

            return c_A.c_FBA(this, callback, userState, c_XAA, (int)c_VAA.Q, new object[] { userName, password, privateKey, null });
        }

        /// <summary>
        /// Authenticates the user by password and public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <param name="privateKey">An instance of the <see cref="SecureShellPrivateKey"/> class.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task in that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, object userState)
        {
            return AuthenticateAsync(userName, password, privateKey, OnAuthenticateCompleted, userState);
        }

        /// <summary>
        /// Authenticates the user by password and public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="password">An array of CHARs containing the password for the specified user name.</param>
        /// <param name="privateKey">An instance of the <see cref="SecureShellPrivateKey"/> class.</param>
        /// <returns>a Task in that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey)
        {
            return AuthenticateAsync(userName, password, privateKey, OnAuthenticateCompleted, null);
        }

        /// <summary>
        /// Authenticates the user by public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="privateKey">An instance of the <see cref="SecureShellPrivateKey"/> class.</param>
        /// <param name="callback">An asynchronous completion callback.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task in that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState)
        {
            if (privateKey == null)
                throw new ArgumentNullException("privateKey");

            return c_A.c_FBA(this, callback, userState, c_XAA, (int)c_VAA.Q, new object[] { userName, null, privateKey, null });
        }

        /// <summary>
        /// Authenticates the user by public key.
        /// </summary>
        /// <param name="userName">The user name used in the authentication process.</param>
        /// <param name="privateKey">An instance of the <see cref="SecureShellPrivateKey"/> class.</param>
        /// <param name="userState">A user-supplied object.</param>
        /// <returns>a Task in that you may use to check the operation status.</returns>
        public System.Threading.Tasks.Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState)
        {
            return AuthenticateAsync(userName, privateKey, OnAuthenticateCompleted, userState);
        }

        #endregion Authenticate By Password Or Public Key Operation

        #endregion Asynchronous Operations
    }
}
