/*
 * Exposes the IMAP client's operations as asynchronous calls. Each public ...Async overload checks
 * its arguments, then passes AsyncMethod.StartAsync a numeric MethodTypes id and a flat argument
 * array. RunSync later maps that id back to the matching ...Sync method and unpacks the array by
 * position. Overloads without a callback route completion through a protected On...Completed
 * method that raises the matching public event, and event subscriptions are guarded by the _sync
 * lock. RunSync stores the running AsyncOperation in _asyncOperation only while the synchronous
 * method runs, and the file also holds default timeout and extension fields and the constructors.
 */
using System;
using System.ComponentModel;
using System.IO;

using ComponentPro.Diagnostics;
using ComponentPro.Net.Mail.Headers;

namespace ComponentPro.Net.Mail
{
    public partial class Imap : Component, INetClient, IAsyncProvider, ITraceSource
    {
        /// <summary>
        /// Dispatcher passed to AsyncMethod.StartAsync by every async overload here. The positions
        /// in args must match the order in which the starting overload packed them: the Connect
        /// overload packs serverName, serverPort and security, so args[0] is the host, args[1] the
        /// port and args[2] the mode. Casts are unchecked, so a shuffled order or a boxed value of
        /// another type (a long where an int is unboxed) throws InvalidCastException inside the
        /// operation. Cases for void methods return null; the others return the Sync method's
        /// result as object.
        /// </summary>
        static object RunSync(object sender, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            // The sender must be the client instance that started the operation; any other object
            // fails this cast.
            Imap inst = (Imap) sender;
            // Makes the running operation visible on the instance for the Sync method's duration;
            // the finally block resets it whether the call returns or throws.
            inst._asyncOperation = asyncOp;

            try
            {
                // Worked trace: AuthenticateAsync("user", "pw") fills in
                // ImapAuthenticationMethod.Auto, packs [user, pw, Auto] under
                // MethodTypes.Authenticate, and lands on LoginSync(user, pw, Auto) below.
                switch ((MethodTypes) methodId)
                {
                    case MethodTypes.Connect:
                        // The third argument is null on this path, and asyncOp is handed over
                        // directly as well as being stored in the field above.
                        return inst.ConnectSync((string) args[0], (int) args[1], null, (SslSecurityMode) args[2], asyncOp);
                    case MethodTypes.Disconnect:
                        return inst.DisconnectSync();
                    case MethodTypes.Secure:
                        // Called with null; the operation yields no value, so the case returns
                        // null for the untyped result.
                        inst.SecureSync(null);
                        return null;
                    case MethodTypes.Authenticate:
                        // The token overload of AuthenticateAsync also lands here, with null in
                        // args[0] and the token in args[1], so LoginSync receives the token as its
                        // second string.
                        inst.LoginSync((string) args[0], (string) args[1], (ImapAuthenticationMethod) args[2]);
                        return null;
                    case MethodTypes.AuthenticateGssApi:
                        // The provider was built by the SSPI overload before StartAsync was
                        // called, so all of its inputs were fixed when the operation began.
                        inst.LoginSync((GssApiProvider) args[0]);
                        return null;
                    case MethodTypes.AuthenticateNoCredentials:
                        inst.LoginSync((ImapAuthenticationMethod) args[0]);
                        return null;
                    case MethodTypes.CheckForUpdates:
                        return inst.CheckForUpdatesSync((int) args[0]);
                    case MethodTypes.SendCommand:
                        // args[1] is the caller's whole parameter array carried as one element, so
                        // it is cast back to object[] rather than read element by element.
                        inst.SendCommandSync((string) args[0], (object[]) args[1]);
                        return null;
                    case MethodTypes.ReadResponse:
                        return inst.ReadResponseSync();
                    case MethodTypes.Purge:
                        inst.PurgeSync((ImapMessageIdCollection) args[0]);
                        return null;
                    case MethodTypes.Flag:
                        inst.SetMessageFlagsSync((ImapMessageIdCollection) args[0],
                                                 (ImapFlagModifier) args[1],
                                                 (ImapMessageFlags) args[2],
                                                 (string[]) args[3]);
                        return null;
                    // The four GetMessage cases differ only in whether args[0] is an int sequence
                    // number or a string unique id and whether args[1] is a Stream or a file name;
                    // those casts select the overload.
                    case MethodTypes.GetMessageSequenceNumberStreamRemoteOffsetLength:
                        return inst.GetMessageSync((int) args[0], (Stream) args[1], (long) args[2], (int) args[3]);
                    case MethodTypes.GetMessageUniqueIdStreamRemoteOffsetLength:
                        return inst.GetMessageSync((string) args[0], (Stream) args[1], (long) args[2], (int) args[3]);
                    case MethodTypes.GetMessageSequenceNumberFileNameRemoteOffsetLength:
                        return inst.GetMessageSync((int) args[0], (string) args[1], (long) args[2], (int) args[3]);
                    case MethodTypes.GetMessageUniqueIdFileNameRemoteOffsetLength:
                        return inst.GetMessageSync((string) args[0], (string) args[1], (long) args[2], (int) args[3]);
                    // The int and string variants below select the overload by index versus unique
                    // id in args[0].
                    case MethodTypes.GetMailMessageMessageInboxIndex:
                        return inst.GetMailMessageSync((int) args[0]);
                    case MethodTypes.GetMailMessageUniqueId:
                        return inst.GetMailMessageSync((string) args[0]);
                    case MethodTypes.GetMimeMessageMessageInboxIndex:
                        return inst.GetMimeMessageSync((int) args[0]);
                    case MethodTypes.GetMimeMessageUniqueId:
                        return inst.GetMimeMessageSync((string) args[0]);
                    // Headers are written to the Stream in args[1], with an int or a string id in
                    // args[0] choosing the overload.
                    case MethodTypes.GetMessageHeadersSequenceNumber:
                        return inst.GetMessageHeadersSync((int) args[0], (Stream) args[1]);
                    case MethodTypes.GetMessageHeadersUniqueIdOutput:
                        return inst.GetMessageHeadersSync((string) args[0], (Stream) args[1]);
                    case MethodTypes.GetMessagePart:
                        return inst.GetMessagePartSync((ImapMessageIdCollection) args[0],
                                                       (string) args[1],
                                                       (Stream) args[2],
                                                       (bool) args[3]);
                    case MethodTypes.GetMessageInfoSequenceNumber:
                        return inst.GetMessageInfoSync((int) args[0], (ImapEnvelopeParts) args[1]);
                    case MethodTypes.GetMessageInfoUniqueId:
                        return inst.GetMessageInfoSync((string) args[0], (ImapEnvelopeParts) args[1]);
                    case MethodTypes.Search:
                        // The criteria arrive as one ImapCriterion array in args[2], not spread
                        // over further elements.
                        return inst.SearchSync((ImapMessageIdCollection) args[0],
                                               (ImapEnvelopeParts) args[1], (ImapCriterion[]) args[2]);
                    case MethodTypes.ListMessages:
                        return inst.GetMessageListSync((ImapMessageIdCollection) args[0],
                                                       (ImapEnvelopeParts) args[1]);
                    case MethodTypes.FolderExists:
                        return inst.FolderExistsSync((string) args[0]);
                    // ListMailboxes and ListFolders resolve to the same GetFolderListSync call
                    // with the same three arguments.
                    case MethodTypes.ListMailboxes:
                        return inst.GetFolderListSync((string) args[0], (bool) args[1], (bool) args[2]);
                    case MethodTypes.ListFolders:
                        return inst.GetFolderListSync((string) args[0], (bool) args[1], (bool) args[2]);
                    case MethodTypes.GetFolderInfo:
                        return inst.GetFolderInfoSync((string) args[0]);
                    case MethodTypes.Deselect:
                        // The bool in args[0] is passed straight through; this case returns no
                        // value.
                        inst.UnselectFolderSync((bool) args[0]);
                        return null;
                    case MethodTypes.Select:
                        // Folder name in args[0] and a bool in args[1]; the operation yields null.
                        inst.SelectFolderSync((string) args[0], (bool) args[1]);
                        return null;
                    case MethodTypes.SetMailboxCheckpoint:
                        inst.RequestCheckpointSync();
                        return null;
                    case MethodTypes.ExecuteLockedSync:
                        return inst.ExecuteLockedSync((string) args[0], (object[]) args[1]);
                    case MethodTypes.CopyMessage:
                        return inst.CopyMessageSync((ImapMessageIdCollection) args[0], (string) args[1]);
                    // Five store variants follow; each reads the target folder name from args[0],
                    // and the message source in args[1] decides which StoreMessage overload is
                    // called.
                    case MethodTypes.StoreRawMessage:
                        return inst.StoreRawMessageSync((string) args[0],
                                                        (Stream) args[1],
                                                        (ImapMessageFlags) args[2],
                                                        (MailDateTime) args[3],
                                                        (string[]) args[4]);
                    case MethodTypes.StoreMessageFolderMailMessageFlagsKeywords:
                        return inst.StoreMessageSync((string) args[0],
                                                     (MailMessage) args[1],
                                                     (ImapMessageFlags) args[2],
                                                     (string[]) args[3]);
                    case MethodTypes.StoreMessageFolderMimeMessageFlagsKeywords:
                        return inst.StoreMessageSync((string) args[0],
                                                     (MimeMessage) args[1],
                                                     (ImapMessageFlags) args[2],
                                                     (string[]) args[3]);
                    // This variant takes seven elements: folder, four strings for the message,
                    // then flags and keywords.
                    case MethodTypes.StoreMessageFolderFromToSubjectBodyFlagsKeywords:
                        return inst.StoreMessageSync((string) args[0],
                                                     (string) args[1],
                                                     (string) args[2],
                                                     (string) args[3],
                                                     (string) args[4],
                                                     (ImapMessageFlags) args[5],
                                                     (string[]) args[6]);
                    case MethodTypes.StoreMessageFolderStreamFlagsKeywords:
                        return inst.StoreMessageSync((string) args[0],
                                                     (Stream) args[1],
                                                     (ImapMessageFlags) args[2],
                                                     (string[]) args[3]);
                    case MethodTypes.StoreMessageFolderPathFlagsKeywords:
                        return inst.StoreMessageSync((string) args[0],
                                                     (string) args[1],
                                                     (ImapMessageFlags) args[2],
                                                     (string[]) args[3]);
                }
            }
            finally
            {
                // Runs before the ArgumentException below as well, so an unrecognised id still
                // leaves the field cleared.
                inst._asyncOperation = null;
            }

            // Reached only when no case matched, since every case returns; the id is therefore not
            // one of the listed MethodTypes values.
            throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "Imap"));
        }

        #region AuthenticateAsync Methods

        #region Auth Events

        /// <summary>
        /// Adds and removes run under _sync, so concurrent subscribers cannot lose each other's
        /// handler changes.
        /// </summary>
        public event AsyncCompletedEventHandler AuthenticateCompleted
        {
            add
            {
                lock (_sync)
                {
                    ap += value;
                }
            }
            remove
            {
                lock (_sync)
                {
                    ap -= value;
                }
            }
        }

        /// <summary>
        /// Serves as the callback for the overloads that take none, so their completion surfaces
        /// through AuthenticateCompleted. The handler is copied to a local first, so a handler
        /// removed on another thread between the null check and the call cannot turn the call into
        /// a null invocation.
        /// </summary>
        protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler endSendAsync = ap;
            if (endSendAsync != null)
                endSendAsync(sender, e);
        }

        #endregion

        #region AuthenticateAsync ImapAuthenticationMethod, AsyncCallback, object

        /// <summary>
        /// Authenticates with no credentials from the caller; nothing is validated here, and the
        /// method value travels alone as args[0].
        /// </summary>
        public ExtendedAsyncResult AuthenticateAsync(ImapAuthenticationMethod authenticationMethod,
                                                     AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.AuthenticateNoCredentials,
                                          authenticationMethod);
        }

        #endregion

        #region AuthenticateAsync ImapAuthenticationMethod, object

        /// <summary>
        /// Passing OnAuthenticateCompleted as the callback means completion is reported through the
        /// AuthenticateCompleted event instead of a caller's delegate.
        /// </summary>
        public ExtendedAsyncResult AuthenticateAsync(ImapAuthenticationMethod authenticationMethod, object userState)
        {
            return AuthenticateAsync(authenticationMethod, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region StartAuthenticateAsync ImapAuthenticationMethod

        public ExtendedAsyncResult AuthenticateAsync(ImapAuthenticationMethod authenticationMethod)
        {
            return AuthenticateAsync(authenticationMethod, OnAuthenticateCompleted, null);
        }

        #endregion

        #region AuthenticateAsync string, ImapAuthenticationMethod, AsyncCallback, object

        /// <summary>
        /// Rejects a null, empty or whitespace-only token and any method other than OAuth20 before
        /// the operation starts, so these errors throw from this call rather than arriving at
        /// completion.
        /// </summary>
        public ExtendedAsyncResult AuthenticateAsync(string token, ImapAuthenticationMethod authenticationMethod,
                                                     AsyncCompletedEventHandler callback, object userState)
        {
            if (token == null)
                throw new ArgumentNullException("token");
            if (token.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "token");

            // Checked after the token, so a null token reports ArgumentNullException even when the
            // method is also wrong.
            if (authenticationMethod != ImapAuthenticationMethod.OAuth20)
                throw new ImapException(
                    string.Format("Authentication method {0} is not token-based.", authenticationMethod), MailClientExceptionStatus.OperationFailed);

            // The null fills the user-name slot of the Authenticate layout, so RunSync's unpacking
            // applies unchanged: args becomes [null, token, OAuth20].
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.Authenticate, null, token, authenticationMethod);
        }

        #endregion

        #region StartAuthenticateAsync string, ImapAuthenticationMethod, object

        public ExtendedAsyncResult AuthenticateAsync(string token, ImapAuthenticationMethod authenticationMethod, object userState)
        {
            return AuthenticateAsync(token, authenticationMethod, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region StartAuthenticateAsync string, ImapAuthenticationMethod

        public ExtendedAsyncResult AuthenticateAsync(string token, ImapAuthenticationMethod authenticationMethod)
        {
            return AuthenticateAsync(token, authenticationMethod, OnAuthenticateCompleted, null);
        }

        #endregion

        #region AuthenticateAsync string, string, ImapAuthenticationMethod, AsyncCallback, object

        /// <summary>
        /// Both strings must be non-null and contain something other than whitespace; a password of
        /// " " throws ArgumentException naming password, before any operation starts.
        /// </summary>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password,
                                                     ImapAuthenticationMethod authenticationMethod,
                                                     AsyncCompletedEventHandler callback, object userState)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");
            if (password == null)
                throw new ArgumentNullException("password");
            if (password.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "password");

            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.Authenticate, userName, password,
                                          authenticationMethod);
        }

        #endregion

        #region AuthenticateAsync string, string, ImapAuthenticationMethod, object

        public ExtendedAsyncResult AuthenticateAsync(string userName, string password,
                                                     ImapAuthenticationMethod authenticationMethod, object userState)
        {
            return AuthenticateAsync(userName, password, authenticationMethod, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region AuthenticateAsync string, string, ImapAuthenticationMethod

        public ExtendedAsyncResult AuthenticateAsync(string userName, string password,
                                                     ImapAuthenticationMethod authenticationMethod)
        {
            return AuthenticateAsync(userName, password, authenticationMethod, OnAuthenticateCompleted, null);
        }

        #endregion

        #region AuthenticateAsync SspiAuthenticationMethod, string, string, string, string, AsyncCallback, object

        /// <summary>
        /// Makes no argument checks of its own; the GssApiProvider is constructed in this call,
        /// before StartAsync, so anything its constructor throws reaches the caller directly.
        /// </summary>
        public ExtendedAsyncResult AuthenticateAsync(SspiAuthenticationMethod method, string targetName, string userName,
                                                     string password, string domain,
                                                     AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.AuthenticateGssApi,
                                          new GssApiProvider(method, targetName, userName, password, domain));
        }

        #endregion

        #region AuthenticateAsync SspiAuthenticationMethod, string, string, string, string, object

        public ExtendedAsyncResult AuthenticateAsync(SspiAuthenticationMethod method, string targetName, string userName,
                                                     string password, string domain, object userState)
        {
            return AuthenticateAsync(method, targetName, userName, password, domain, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region AuthenticateAsync SspiAuthenticationMethod, string, string, string, string

        public ExtendedAsyncResult AuthenticateAsync(SspiAuthenticationMethod method, string targetName, string userName,
                                                     string password, string domain)
        {
            return AuthenticateAsync(method, targetName, userName, password, domain, OnAuthenticateCompleted, null);
        }

        #endregion

        #region AuthenticateAsync string, string, AsyncCallback, object

        public ExtendedAsyncResult AuthenticateAsync(string userName, string password,
                                                     AsyncCompletedEventHandler callback, object userState)
        {
            // The two-string overloads default to ImapAuthenticationMethod.Auto and go through the
            // validating overload above, so they share its checks.
            return AuthenticateAsync(userName, password, ImapAuthenticationMethod.Auto, callback, userState);
        }

        #endregion

        #region AuthenticateAsync string, string, object

        public ExtendedAsyncResult AuthenticateAsync(string userName, string password, object userState)
        {
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
        }

        #endregion

        #region AuthenticateAsync string, string

        public ExtendedAsyncResult AuthenticateAsync(string userName, string password)
        {
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, null);
        }

        #endregion

        #endregion

        #region ConnectAsync Methods

        #region ConnectCompleted Event

        /// <summary>
        /// Uses Delegate.Combine and Delegate.Remove under _sync, the same guarding the += form
        /// gives the untyped events.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> ConnectCompleted
        {
            add
            {
                lock (_sync)
                {
                    aq = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Combine(aq, value);
                }
            }
            remove
            {
                lock (_sync)
                {
                    aq = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Remove(aq, value);
                }
            }
        }

        /// <summary>
        /// Default callback for the ConnectAsync overloads without one; it reads the handler into a
        /// local before testing it, for the same reason as OnAuthenticateCompleted.
        /// </summary>
        protected virtual void OnConnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            ExtendedAsyncCompletedEventHandler<string> endConnectAsync = aq;
            if (endConnectAsync != null)
                endConnectAsync(sender, e);
        }

        #endregion

        #region StartConnectAsync string, AsyncCallback, object

        /// <summary>
        /// Uses DefaultPort with SslSecurityMode.None, while the security-mode overloads further
        /// down pass port 0 instead.
        /// </summary>
        public ExtendedAsyncResult<string> ConnectAsync(string serverName, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            return ConnectAsync(serverName, DefaultPort, SslSecurityMode.None, callback, userState);
        }

        #endregion

        #region StartConnectAsync string, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, object userState)
        {
            return ConnectAsync(serverName, OnConnectCompleted, userState);
        }

        #endregion

        #region StartConnectAsync string

        public ExtendedAsyncResult<string> ConnectAsync(string serverName)
        {
            return ConnectAsync(serverName, OnConnectCompleted, null);
        }

        #endregion

        #region StartConnectAsync string, int, AsyncCallback, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort,
                                                        ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
        }

        #endregion

        #region StartConnectAsync string, int, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort, object userState)
        {
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }

        #endregion

        #region StartConnectAsync string, int

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort)
        {
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, null);
        }

        #endregion

        #region StartConnectAsync string, int, SslSecurityMode, AsyncCallback, object

        /// <summary>
        /// Every ConnectAsync overload ends here. ValidateConnectionParameters receives the host
        /// and port by ref, so the values it leaves are the ones packed for ConnectSync, and
        /// anything it throws reaches the caller before an operation is started.
        /// </summary>
        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort, SslSecurityMode security,
                                                        ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            ValidateConnectionParameters(ref serverName, ref serverPort, security);
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.Connect, serverName, serverPort,
                                          security);
        }

        #endregion

        #region StartConnectAsync string, int, SslSecurityMode, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort, SslSecurityMode security, object userState)
        {
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
        }

        #endregion

        #region StartConnectAsync string, int, SslSecurityMode

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, int serverPort, SslSecurityMode security)
        {
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
        }

        #endregion

        #region StartConnectAsync string, SslSecurityMode, AsyncCallback, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, SslSecurityMode security,
                                                        ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            // Port 0 is passed rather than DefaultPort; the port finally used is whatever
            // ValidateConnectionParameters leaves in its ref argument.
            return ConnectAsync(serverName, 0, security, callback, userState);
        }

        #endregion

        #region StartConnectAsync string, SslSecurityMode, object

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, SslSecurityMode security, object userState)
        {
            return ConnectAsync(serverName, 0, security, OnConnectCompleted, userState);
        }

        #endregion

        #region StartConnectAsync string, SslSecurityMode

        public ExtendedAsyncResult<string> ConnectAsync(string serverName, SslSecurityMode security)
        {
            return ConnectAsync(serverName, 0, security, OnConnectCompleted, null);
        }

        #endregion

        #endregion

        #region DisconnectAsync Methods

        #region DisconnectCompleted Event

        public event ExtendedAsyncCompletedEventHandler<string> DisconnectCompleted
        {
            add
            {
                lock (_sync)
                {
                    ar = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Combine(ar, value);
                }
            }
            remove
            {
                lock (_sync)
                {
                    ar = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Remove(ar, value);
                }
            }
        }

        /// <summary>
        /// Default callback for the DisconnectAsync overloads without one; the local copy guards
        /// against a concurrent unsubscribe.
        /// </summary>
        protected virtual void OnDisconnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            ExtendedAsyncCompletedEventHandler<string> endDisconnectAsync = ar;
            if (endDisconnectAsync != null)
                endDisconnectAsync(sender, e);
        }

        #endregion

        #region DisconnectAsync AsyncCallback, object

        /// <summary>
        /// No arguments are packed; RunSync's Disconnect case reads none.
        /// </summary>
        public ExtendedAsyncResult<string> DisconnectAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.Disconnect);
        }

        #endregion

        #region DisconnectAsync object

        public ExtendedAsyncResult<string> DisconnectAsync(object userState)
        {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }

        #endregion

        #region DisconnectAsync

        public ExtendedAsyncResult<string> DisconnectAsync()
        {
            return DisconnectAsync(OnDisconnectCompleted, null);
        }

        #endregion

        #endregion

        #region UpgradeConnectionAsync Methods

        #region UpgradeConnectionCompleted Event

        public event AsyncCompletedEventHandler UpgradeConnectionCompleted
        {
            add
            {
                lock (_sync)
                {
                    at += value;
                }
            }
            remove
            {
                lock (_sync)
                {
                    at -= value;
                }
            }
        }

        /// <summary>
        /// Raises UpgradeConnectionCompleted for the overloads that supply no callback.
        /// </summary>
        protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler endSecureAsync = at;
            if (endSecureAsync != null)
                endSecureAsync(sender, e);
        }

        #endregion

        #region Starting UpgradeConnectionAsync AsyncCompletedEventHandler, object

        /// <summary>
        /// SecureSync is invoked with null on this path, and the untyped result carries no value.
        /// </summary>
        public ExtendedAsyncResult UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.Secure);
        }

        #endregion

        #region Starting UpgradeConnectionAsync object

        public ExtendedAsyncResult UpgradeConnectionAsync(object userState)
        {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
        }

        #endregion

        #region Starting UpgradeConnectionAsync

        public ExtendedAsyncResult UpgradeConnectionAsync()
        {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, null);
        }

        #endregion

        #endregion

        #region ReadResponseAsync Methods

        #region ReadResponseCompleted Event

        public event ExtendedAsyncCompletedEventHandler<ImapResponse> ReadResponseCompleted
        {
            add
            {
                lock (_sync)
                {
                    au = (ExtendedAsyncCompletedEventHandler<ImapResponse>) Delegate.Combine(au, value);
                }
            }
            remove
            {
                lock (_sync)
                {
                    au = (ExtendedAsyncCompletedEventHandler<ImapResponse>) Delegate.Remove(au, value);
                }
            }
        }

        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapResponse> e)
        {
            ExtendedAsyncCompletedEventHandler<ImapResponse> endReadResponseAsync = au;
            if (endReadResponseAsync != null)
                endReadResponseAsync(sender, e);
        }

        #endregion

        #region ReadResponseAsync AsyncCallback, object

        /// <summary>
        /// Reading a response is started as its own operation; the typed result carries the
        /// ImapResponse that ReadResponseSync returns.
        /// </summary>
        public ExtendedAsyncResult<ImapResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<ImapResponse> callback,
                                                                   object userState)
        {
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.ReadResponse);
        }

        #endregion

        #region ReadResponseAsync object

        public ExtendedAsyncResult<ImapResponse> ReadResponseAsync(object userState)
        {
            return ReadResponseAsync(OnReadResponseCompleted, userState);
        }

        #endregion

        #region ReadResponseAsync

        public ExtendedAsyncResult<ImapResponse> ReadResponseAsync()
        {
            return ReadResponseAsync(OnReadResponseCompleted, null);
        }

        #endregion

        #endregion

        #region SendCommandAsync Methods

        #region SendCommandCompleted Event

        public event AsyncCompletedEventHandler SendCommandCompleted
        {
            add
            {
                lock (_sync)
                {
                    av += value;
                }
            }
            remove
            {
                lock (_sync)
                {
                    av -= value;
                }
            }
        }

        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler endSendCommandAsync = av;
            if (endSendCommandAsync != null)
                endSendCommandAsync(sender, e);
        }

        #endregion

        #region SendCommandAsync string, object[], AsyncCallback, object

        /// <summary>
        /// The command must be non-null and not blank, and parameters must be a non-null array; an
        /// empty array passes. These checks throw from this call, not at completion.
        /// </summary>
        public ExtendedAsyncResult SendCommandAsync(string command, object[] parameters, AsyncCompletedEventHandler callback, object userState)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            if (command.Trim().Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "command");
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            // command and parameters become args[0] and args[1]; because other arguments precede
            // it, the parameters array is not expanded into the params array but stays one
            // element.
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.SendCommand, command, parameters);
        }

        #endregion

        #region SendCommandAsync string, object[], object

        public ExtendedAsyncResult SendCommandAsync(string command, object[] parameters, object userState)
        {
            return SendCommandAsync(command, parameters, OnSendCommandCompleted, userState);
        }

        #endregion

        #region SendCommandAsync string, object[]

        public ExtendedAsyncResult SendCommandAsync(string command, object[] parameters)
        {
            return SendCommandAsync(command, parameters, OnSendCommandCompleted, null);
        }

        #endregion

        #endregion

        #region CheckForUpdatesAsync Methods

        #region CheckForUpdatesCompleted Event

        public event ExtendedAsyncCompletedEventHandler<bool> CheckForUpdatesCompleted
        {
            add
            {
                lock (_sync)
                {
                    aw = (ExtendedAsyncCompletedEventHandler<bool>) Delegate.Combine(aw, value);
                }
            }
            remove
            {
                lock (_sync)
                {
                    aw = (ExtendedAsyncCompletedEventHandler<bool>) Delegate.Remove(aw, value);
                }
            }
        }

        /// <summary>
        /// Default callback for the CheckForUpdatesAsync overloads without one, raising
        /// CheckForUpdatesCompleted with the bool result.
        /// </summary>
        protected virtual void OnCheckForUpdatesCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e)
        {
            ExtendedAsyncCompletedEventHandler<bool> endWaitNextUpdatesAsync = aw;
            if (endWaitNextUpdatesAsync != null)
                endWaitNextUpdatesAsync(sender, e);
        }

        #endregion

        #region CheckForUpdatesAsync int, AsyncCallback, object

        /// <summary>
        /// Durations below 1 are rejected: 0 or -5 throws ArgumentOutOfRangeException from this
        /// call.
        /// </summary>
        public ExtendedAsyncResult<bool> CheckForUpdatesAsync(int duration, ExtendedAsyncCompletedEventHandler<bool> callback,
                                                              object userState)
        {
            if (duration < 1)
                throw new ArgumentOutOfRangeException("duration", "Argument is out of range of valid values.");

            // The duration is boxed as an int here and unboxed with an int cast in RunSync's
            // CheckForUpdates case.
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.CheckForUpdates, duration);
        }

        #endregion

        #region CheckForUpdatesAsync int, object

        public ExtendedAsyncResult<bool> CheckForUpdatesAsync(int duration, object userState)
        {
            return CheckForUpdatesAsync(duration, OnCheckForUpdatesCompleted, userState);
        }

        #endregion

        #region CheckForUpdatesAsync int

        public ExtendedAsyncResult<bool> CheckForUpdatesAsync(int duration)
        {
            return CheckForUpdatesAsync(duration, OnCheckForUpdatesCompleted, null);
        }

        #endregion

        #region CheckForUpdatesAsync AsyncCallback, object

        public ExtendedAsyncResult<bool> CheckForUpdatesAsync(ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            // Overloads without a duration use 1, the smallest value the check above accepts; they
            // call StartAsync directly, so that check is not repeated.
            return AsyncMethod.StartAsync(this, callback, userState, RunSync, (int) MethodTypes.CheckForUpdates, 1);
        }

        #endregion

        #region CheckForUpdatesAsync object

        public ExtendedAsyncResult<bool> CheckForUpdatesAsync(object userState)
        {
            return CheckForUpdatesAsync(OnCheckForUpdatesCompleted, userState);
        }

        #endregion

        #region CheckForUpdatesAsync

        public ExtendedAsyncResult<bool> CheckForUpdatesAsync()
        {
            return CheckForUpdatesAsync(OnCheckForUpdatesCompleted, null);
        }

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Starting value for the abort timeout on each new instance.
        /// </summary>
        private int _abortTimeout = 3000;

        /// <summary>
        /// Four extensions start enabled on each new instance; any other ImapFeatures flags are off
        /// unless set later.
        /// </summary>
        private ImapFeatures _enabledExtensions = ImapFeatures.UniqueIdPlus | ImapFeatures.LiteralPlus |
                                                  ImapFeatures.Idle | ImapFeatures.ExplicitSecurity;

        /// <summary>
        /// Lock target for every event accessor in this file; readonly, so all accessors keep
        /// locking the same object.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Starting value for the general timeout on each new instance.
        /// </summary>
        private int _timeout = 60000;

        #endregion

        #region Constructor

        #region Imap Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Imap"/> class.
        /// </summary>
        public Imap()
        {
            // Shared initialization, run by both constructors.
            ConstructorInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Imap"/> class.
        /// </summary>
        /// <param name="container">The <see cref="System.ComponentModel.IContainer"/> that represents the
        /// container for the component.</param>
        public Imap(IContainer container)
        {
            // The container is checked before ConstructorInit, so a null container throws before
            // any initialization runs.
            if (container == null)
                throw new ArgumentNullException("container");
            ConstructorInit();
            // Added only after initialization, so the container never holds an instance whose
            // setup has not run.
            container.Add(this);
        }

        #endregion

        #endregion
    }
}
