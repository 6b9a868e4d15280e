/*
 * Provides Task-based asynchronous versions of the Pop3 client operations. The fullest overload of
 * each operation checks its arguments on the calling thread. It then packs them into an object
 * array in a fixed order and passes them to AsyncHelper.RunAsync, together with the callback, the
 * user state, an AsyncMethod id cast to int, and the static ExecuteAsyncMethod dispatcher.
 * ExecuteAsyncMethod stores the AsyncOperation on the instance, switches on the id, and casts each
 * array item back by position to call the matching internal method. Shorter overloads only fill in
 * defaults. When no callback is given, they route completion to a protected virtual On...Completed
 * method that raises the public event of the same name.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using ComponentPro;

namespace ComponentPro.Net.Mail
{
    public partial class Pop3
    {
        #region Authenticate

        /// <summary>
        /// Raises the <see cref="AuthenticateCompleted"/> event.
        /// </summary>
        protected virtual void OnAuthenticateCompleted( object sender, AsyncCompletedEventArgs e )
        {
            // The delegate is copied into a local first, so a subscriber removed between the null
            // check and the call cannot turn the invocation into a NullReferenceException; every
            // On...Completed method here follows the same pattern.
            AsyncCompletedEventHandler handler = AuthenticateCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously authenticates the session.
        /// </summary>
        public Task AuthenticateAsync( string userName, string password, Pop3AuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState )
        {
            // The checks run before AsyncHelper.RunAsync is called, so bad arguments throw
            // straight out of this method on the caller's thread instead of being carried by the
            // returned task.
            if ( userName == null )
                throw new ArgumentNullException( "userName" );
            // Trim makes whitespace-only input count as empty: a user name of "   " throws
            // ArgumentException here, just like "".
            if ( userName.Trim().Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "userName" );
            if ( password == null )
                throw new ArgumentNullException( "password" );
            // The password gets the same whitespace rule as the user name, so a password made only
            // of spaces cannot be sent.
            if ( password.Trim().Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "password" );
            // The array order must match the casts in the Authenticate case of ExecuteAsyncMethod:
            // [0] user name as string, [1] password as string, [2] Pop3AuthenticationMethod.
            // Reordering either side breaks the cast at run time.
            return AsyncHelper.RunAsync( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.Authenticate, new object[] { userName, password, authenticationMethod } );
        }

        /// <summary>
        /// Without an explicit callback, completion goes to OnAuthenticateCompleted, so subscribers
        /// of the AuthenticateCompleted event receive the result.
        /// </summary>
        public Task AuthenticateAsync( string userName, string password, Pop3AuthenticationMethod authenticationMethod, object userState )
        {
            return AuthenticateAsync( userName, password, authenticationMethod, OnAuthenticateCompleted, userState );
        }

        public Task AuthenticateAsync( string userName, string password, Pop3AuthenticationMethod authenticationMethod )
        {
            return AuthenticateAsync( userName, password, authenticationMethod, OnAuthenticateCompleted, null );
        }

        /// <summary>
        /// Overloads that omit the method pass Pop3AuthenticationMethod.Auto, the same default the
        /// synchronous Authenticate(userName, password) uses.
        /// </summary>
        public Task AuthenticateAsync( string userName, string password, AsyncCompletedEventHandler callback, object userState )
        {
            return AuthenticateAsync( userName, password, Pop3AuthenticationMethod.Auto, callback, userState );
        }

        public Task AuthenticateAsync( string userName, string password, object userState )
        {
            return AuthenticateAsync( userName, password, OnAuthenticateCompleted, userState );
        }

        public Task AuthenticateAsync( string userName, string password )
        {
            return AuthenticateAsync( userName, password, OnAuthenticateCompleted, null );
        }

        #endregion

        #region Connect

        /// <summary>
        /// Raises the <see cref="ConnectCompleted"/> event.
        /// </summary>
        protected virtual void OnConnectCompleted( object sender, ExtendedAsyncCompletedEventArgs<string> e )
        {
            // Connect and Disconnect completions carry a string result, so they use the generic
            // ExtendedAsyncCompletedEventHandler<string> rather than the plain
            // AsyncCompletedEventHandler.
            ExtendedAsyncCompletedEventHandler<string> handler = ConnectCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        public Task<string> ConnectAsync( string serverName, ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // Overloads without a port or security mode use DefaultPort (110) with
            // SecurityMode.None. For example, ConnectAsync("host") becomes ConnectAsync("host",
            // 110, SecurityMode.None, OnConnectCompleted, null).
            return ConnectAsync( serverName, DefaultPort, SecurityMode.None, callback, userState );
        }

        public Task<string> ConnectAsync( string serverName, object userState )
        {
            return ConnectAsync( serverName, OnConnectCompleted, userState );
        }

        public Task<string> ConnectAsync( string serverName )
        {
            return ConnectAsync( serverName, OnConnectCompleted, null );
        }

        public Task<string> ConnectAsync( string serverName, int serverPort, ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            return ConnectAsync( serverName, serverPort, SecurityMode.None, callback, userState );
        }

        public Task<string> ConnectAsync( string serverName, int serverPort, object userState )
        {
            return ConnectAsync( serverName, serverPort, OnConnectCompleted, userState );
        }

        public Task<string> ConnectAsync( string serverName, int serverPort )
        {
            return ConnectAsync( serverName, serverPort, OnConnectCompleted, null );
        }

        /// <summary>
        /// Asynchronously connects to the server.
        /// </summary>
        public Task<string> ConnectAsync( string serverName, int serverPort, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // ValidateServer takes the name and port by ref and runs before the array is built, so
            // the array captures whatever values it leaves behind. Any exception it raises
            // surfaces here, synchronously.
            ValidateServer( ref serverName, ref serverPort, security );
            // In ExecuteAsyncMethod, the Connect case casts [0] to string, [1] to int and [2] to
            // SecurityMode, and calls ConnectInternal with null as its third argument. The string
            // task result is ConnectInternal's return value, the same value the synchronous
            // Connect returns.
            return AsyncHelper.RunAsync<string>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.Connect, new object[] { serverName, serverPort, security } );
        }

        public Task<string> ConnectAsync( string serverName, int serverPort, SecurityMode security, object userState )
        {
            return ConnectAsync( serverName, serverPort, security, OnConnectCompleted, userState );
        }

        public Task<string> ConnectAsync( string serverName, int serverPort, SecurityMode security )
        {
            return ConnectAsync( serverName, serverPort, security, OnConnectCompleted, null );
        }

        public Task<string> ConnectAsync( string serverName, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // Port 0 is passed on, and the choice of port is left to ValidateServer, which can
            // rewrite it through its ref parameter. The synchronous Connect(serverName, security)
            // passes 0 the same way.
            return ConnectAsync( serverName, 0, security, callback, userState );
        }

        public Task<string> ConnectAsync( string serverName, SecurityMode security, object userState )
        {
            return ConnectAsync( serverName, 0, security, OnConnectCompleted, userState );
        }

        public Task<string> ConnectAsync( string serverName, SecurityMode security )
        {
            return ConnectAsync( serverName, 0, security, OnConnectCompleted, null );
        }

        #endregion

        #region Disconnect

        /// <summary>
        /// Raises the <see cref="DisconnectCompleted"/> event.
        /// </summary>
        protected virtual void OnDisconnectCompleted( object sender, ExtendedAsyncCompletedEventArgs<string> e )
        {
            ExtendedAsyncCompletedEventHandler<string> handler = DisconnectCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        public Task<string> DisconnectAsync( ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // Overloads without rollbackChanges pass false, matching the synchronous Disconnect().
            return DisconnectAsync( false, callback, userState );
        }

        public Task<string> DisconnectAsync( object userState )
        {
            return DisconnectAsync( false, OnDisconnectCompleted, userState );
        }

        public Task<string> DisconnectAsync()
        {
            return DisconnectAsync( false, OnDisconnectCompleted, null );
        }

        /// <summary>
        /// Asynchronously disconnects from the server.
        /// </summary>
        public Task<string> DisconnectAsync( bool rollbackChanges, ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // Disconnect performs no argument checks, so nothing throws synchronously here. The
            // single array item [0] is cast back to bool for DisconnectInternal.
            return AsyncHelper.RunAsync<string>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.Disconnect, new object[] { rollbackChanges } );
        }

        public Task<string> DisconnectAsync( bool rollbackChanges, object userState )
        {
            return DisconnectAsync( rollbackChanges, OnDisconnectCompleted, userState );
        }

        public Task<string> DisconnectAsync( bool rollbackChanges )
        {
            return DisconnectAsync( rollbackChanges, OnDisconnectCompleted, null );
        }

        #endregion

        #region ReadResponse

        /// <summary>
        /// Raises the <see cref="ReadResponseCompleted"/> event.
        /// </summary>
        protected virtual void OnReadResponseCompleted( object sender, ExtendedAsyncCompletedEventArgs<string> e )
        {
            ExtendedAsyncCompletedEventHandler<string> handler = ReadResponseCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously reads a response line.
        /// </summary>
        public Task<string> ReadResponseAsync( ExtendedAsyncCompletedEventHandler<string> callback, object userState )
        {
            // The empty array matches the ReadResponse case of ExecuteAsyncMethod, which reads no
            // arguments. The string result is one response line, typically read after a command
            // sent with SendCommandAsync.
            return AsyncHelper.RunAsync<string>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.ReadResponse, new object[0] );
        }

        public Task<string> ReadResponseAsync( object userState )
        {
            return ReadResponseAsync( OnReadResponseCompleted, userState );
        }

        public Task<string> ReadResponseAsync()
        {
            return ReadResponseAsync( OnReadResponseCompleted, null );
        }

        #endregion

        #region SendCommand

        /// <summary>
        /// Raises the <see cref="SendCommandCompleted"/> event.
        /// </summary>
        protected virtual void OnSendCommandCompleted( object sender, AsyncCompletedEventArgs e )
        {
            AsyncCompletedEventHandler handler = SendCommandCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously sends a raw command to the server.
        /// </summary>
        public Task SendCommandAsync( string command, bool multiline, AsyncCompletedEventHandler callback, object userState )
        {
            if ( command == null )
                throw new ArgumentNullException( "command" );
            // Unlike the user name and password checks, this uses Length without Trim, so a
            // command of " " passes and is sent as given.
            if ( command.Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "command" );
            // The array order must match the SendCommand case: [0] cast to string, [1] cast to
            // bool for the multiline flag.
            return AsyncHelper.RunAsync( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.SendCommand, new object[] { command, multiline } );
        }

        public Task SendCommandAsync( string command, bool multiline, object userState )
        {
            return SendCommandAsync( command, multiline, OnSendCommandCompleted, userState );
        }

        public Task SendCommandAsync( string command, bool multiline )
        {
            return SendCommandAsync( command, multiline, OnSendCommandCompleted, null );
        }

        #endregion

        #region GetMailboxStat

        /// <summary>
        /// Raises the <see cref="GetMailboxStatCompleted"/> event.
        /// </summary>
        protected virtual void OnGetMailboxStatCompleted( object sender, ExtendedAsyncCompletedEventArgs<Pop3MailboxStat> e )
        {
            ExtendedAsyncCompletedEventHandler<Pop3MailboxStat> handler = GetMailboxStatCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously returns the mailbox statistics.
        /// </summary>
        public Task<Pop3MailboxStat> GetMailboxStatAsync( ExtendedAsyncCompletedEventHandler<Pop3MailboxStat> callback, object userState )
        {
            // The GetMailboxStat case calls the public GetMailboxStat, which sends STAT only while
            // the cached count or size is still negative (both start at -1). Later calls return a
            // new Pop3MailboxStat built from the cached values without contacting the server.
            return AsyncHelper.RunAsync<Pop3MailboxStat>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.GetMailboxStat, new object[0] );
        }

        public Task<Pop3MailboxStat> GetMailboxStatAsync( object userState )
        {
            return GetMailboxStatAsync( OnGetMailboxStatCompleted, userState );
        }

        public Task<Pop3MailboxStat> GetMailboxStatAsync()
        {
            return GetMailboxStatAsync( OnGetMailboxStatCompleted, null );
        }

        #endregion

        #region UpgradeConnection

        /// <summary>
        /// Raises the <see cref="UpgradeConnectionCompleted"/> event.
        /// </summary>
        protected virtual void OnUpgradeConnectionCompleted( object sender, AsyncCompletedEventArgs e )
        {
            AsyncCompletedEventHandler handler = UpgradeConnectionCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously secures the current connection.
        /// </summary>
        public Task UpgradeConnectionAsync( AsyncCompletedEventHandler callback, object userState )
        {
            // The UpgradeConnection case always calls UpgradeConnectionInternal with null, exactly
            // as the synchronous UpgradeConnection does, so no options can be passed
            // asynchronously.
            return AsyncHelper.RunAsync( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.UpgradeConnection, new object[0] );
        }

        public Task UpgradeConnectionAsync( object userState )
        {
            return UpgradeConnectionAsync( OnUpgradeConnectionCompleted, userState );
        }

        public Task UpgradeConnectionAsync()
        {
            return UpgradeConnectionAsync( OnUpgradeConnectionCompleted, null );
        }

        #endregion

        #region Undelete

        /// <summary>
        /// Raises the <see cref="UndeleteCompleted"/> event.
        /// </summary>
        protected virtual void OnUndeleteCompleted( object sender, AsyncCompletedEventArgs e )
        {
            AsyncCompletedEventHandler handler = UndeleteCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously undeletes all messages marked for deletion.
        /// </summary>
        public Task UndeleteAsync( AsyncCompletedEventHandler callback, object userState )
        {
            // Undelete takes no arguments, so an empty array is sent and the Undelete case reads
            // nothing from it.
            return AsyncHelper.RunAsync( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.Undelete, new object[0] );
        }

        public Task UndeleteAsync( object userState )
        {
            return UndeleteAsync( OnUndeleteCompleted, userState );
        }

        public Task UndeleteAsync()
        {
            return UndeleteAsync( OnUndeleteCompleted, null );
        }

        #endregion

        #region Delete

        /// <summary>
        /// Raises the <see cref="DeleteCompleted"/> event.
        /// </summary>
        protected virtual void OnDeleteCompleted( object sender, AsyncCompletedEventArgs e )
        {
            AsyncCompletedEventHandler handler = DeleteCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously marks a message for deletion.
        /// </summary>
        public Task DeleteAsync( int messageInboxIndex, AsyncCompletedEventHandler callback, object userState )
        {
            // Inbox indexes start at 1. Zero or any negative number, such as -3, throws here
            // before anything is queued, while 1 addresses the first message.
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue." );
            // The Delete case of ExecuteAsyncMethod calls the public Delete rather than
            // DeleteInternal, so the same lower-bound check runs a second time on the queued call
            // before DeleteInternal is reached.
            return AsyncHelper.RunAsync( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.Delete, new object[] { messageInboxIndex } );
        }

        public Task DeleteAsync( int messageInboxIndex, object userState )
        {
            return DeleteAsync( messageInboxIndex, OnDeleteCompleted, userState );
        }

        public Task DeleteAsync( int messageInboxIndex )
        {
            return DeleteAsync( messageInboxIndex, OnDeleteCompleted, null );
        }

        #endregion

        #region ListMessages

        /// <summary>
        /// Raises the <see cref="ListMessagesCompleted"/> event.
        /// </summary>
        protected virtual void OnListMessagesCompleted( object sender, ExtendedAsyncCompletedEventArgs<Pop3MessageCollection> e )
        {
            ExtendedAsyncCompletedEventHandler<Pop3MessageCollection> handler = ListMessagesCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously lists the messages in the mailbox.
        /// </summary>
        public Task<Pop3MessageCollection> ListMessagesAsync( Pop3EnvelopeParts parts, ExtendedAsyncCompletedEventHandler<Pop3MessageCollection> callback, object userState )
        {
            // Pop3EnvelopeParts is compared against 0, meaning no part is selected. Such a request
            // is rejected at once instead of asking the server for nothing.
            if ( parts == 0 )
                throw new ArgumentException( "No fields specified.", "parts" );
            return AsyncHelper.RunAsync<Pop3MessageCollection>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.ListMessages, new object[] { parts } );
        }

        public Task<Pop3MessageCollection> ListMessagesAsync( Pop3EnvelopeParts parts, object userState )
        {
            return ListMessagesAsync( parts, OnListMessagesCompleted, userState );
        }

        public Task<Pop3MessageCollection> ListMessagesAsync( Pop3EnvelopeParts parts )
        {
            return ListMessagesAsync( parts, OnListMessagesCompleted, null );
        }

        public Task<Pop3MessageCollection> ListMessagesAsync( ExtendedAsyncCompletedEventHandler<Pop3MessageCollection> callback, object userState )
        {
            // Overloads without parts request Pop3EnvelopeParts.SimpleParts, the same default as
            // the synchronous ListMessages().
            return ListMessagesAsync( Pop3EnvelopeParts.SimpleParts, callback, userState );
        }

        public Task<Pop3MessageCollection> ListMessagesAsync( object userState )
        {
            return ListMessagesAsync( Pop3EnvelopeParts.SimpleParts, OnListMessagesCompleted, userState );
        }

        public Task<Pop3MessageCollection> ListMessagesAsync()
        {
            return ListMessagesAsync( Pop3EnvelopeParts.SimpleParts, OnListMessagesCompleted, null );
        }

        #endregion

        #region DownloadMessageHeaders

        /// <summary>
        /// Raises the <see cref="DownloadMessageHeadersCompleted"/> event.
        /// </summary>
        protected virtual void OnDownloadMessageHeadersCompleted( object sender, ExtendedAsyncCompletedEventArgs<long> e )
        {
            // The long result is the value returned by DownloadMessageHeadersInternal, the same
            // value the synchronous DownloadMessageHeaders returns.
            ExtendedAsyncCompletedEventHandler<long> handler = DownloadMessageHeadersCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously downloads the headers of a message to a stream.
        /// </summary>
        public Task<long> DownloadMessageHeadersAsync( int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState )
        {
            // The checks run in this order: index, null stream, writability. For index 0 with a
            // null stream, ArgumentOutOfRangeException is the one thrown.
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            if ( output == null )
                throw new ArgumentNullException( "output" );
            // A stream that exists but cannot be written, such as a MemoryStream created with
            // writable set to false, fails with IOException rather than an argument exception.
            if ( !output.CanWrite )
                throw new IOException( "Stream is not writable." );
            // The array holds a reference to the caller's stream, not a copy, so
            // DownloadMessageHeadersInternal writes into the very object passed in. The order [0]
            // int index, [1] Stream must match the DownloadMessageHeaders case.
            return AsyncHelper.RunAsync<long>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.DownloadMessageHeaders, new object[] { messageInboxIndex, output } );
        }

        public Task<long> DownloadMessageHeadersAsync( int messageInboxIndex, Stream output, object userState )
        {
            return DownloadMessageHeadersAsync( messageInboxIndex, output, OnDownloadMessageHeadersCompleted, userState );
        }

        public Task<long> DownloadMessageHeadersAsync( int messageInboxIndex, Stream output )
        {
            return DownloadMessageHeadersAsync( messageInboxIndex, output, OnDownloadMessageHeadersCompleted, null );
        }

        #endregion

        #region DownloadPop3Message

        /// <summary>
        /// Raises the <see cref="DownloadPop3MessageCompleted"/> event.
        /// </summary>
        protected virtual void OnDownloadPop3MessageCompleted( object sender, ExtendedAsyncCompletedEventArgs<Pop3Message> e )
        {
            ExtendedAsyncCompletedEventHandler<Pop3Message> handler = DownloadPop3MessageCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously downloads the given parts of a message.
        /// </summary>
        public Task<Pop3Message> DownloadPop3MessageAsync( int messageInboxIndex, Pop3EnvelopeParts parts, ExtendedAsyncCompletedEventHandler<Pop3Message> callback, object userState )
        {
            // Same 1-based index rule as the other download methods, checked before the parts
            // flag: index 0 with parts 0 reports the index.
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            if ( parts == 0 )
                throw new ArgumentException( "No fields specified.", "parts" );
            // The array order must match the DownloadPop3Message case: [0] cast to int, [1] cast
            // to Pop3EnvelopeParts.
            return AsyncHelper.RunAsync<Pop3Message>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.DownloadPop3Message, new object[] { messageInboxIndex, parts } );
        }

        public Task<Pop3Message> DownloadPop3MessageAsync( int messageInboxIndex, Pop3EnvelopeParts parts, object userState )
        {
            return DownloadPop3MessageAsync( messageInboxIndex, parts, OnDownloadPop3MessageCompleted, userState );
        }

        public Task<Pop3Message> DownloadPop3MessageAsync( int messageInboxIndex, Pop3EnvelopeParts parts )
        {
            return DownloadPop3MessageAsync( messageInboxIndex, parts, OnDownloadPop3MessageCompleted, null );
        }

        #endregion

        #region DownloadMessage

        /// <summary>
        /// Raises the <see cref="DownloadMessageCompleted"/> event.
        /// </summary>
        protected virtual void OnDownloadMessageCompleted( object sender, ExtendedAsyncCompletedEventArgs<long> e )
        {
            ExtendedAsyncCompletedEventHandler<long> handler = DownloadMessageCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously downloads a message to a file.
        /// </summary>
        public Task<long> DownloadMessageAsync( int messageInboxIndex, string fileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState )
        {
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            // A null file name is rejected after the index check, so DownloadMessageAsync(0, null)
            // reports the index, not the name.
            if ( fileName == null )
                throw new ArgumentNullException( "fileName" );
            // Only a zero-length name is rejected. A name of spaces passes this check and reaches
            // DownloadMessageInternal unchanged.
            if ( fileName.Length == 0 )
                throw new ArgumentException( "Argument cannot be empty.", "fileName" );
            // The file and stream overloads use separate ids (DownloadMessageToFile and
            // DownloadMessageToStream). This lets ExecuteAsyncMethod pick the
            // DownloadMessageInternal overload by the id instead of by the runtime type of
            // args[1].
            return AsyncHelper.RunAsync<long>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.DownloadMessageToFile, new object[] { messageInboxIndex, fileName } );
        }

        /// <summary>
        /// Asynchronously downloads a message to a file and calls the callback when done (program 059 calls it).
        /// </summary>
        public Task<long> DownloadMessageAsync( int messageInboxIndex, string fileName, ExtendedAsyncCompletedEventHandler<long> callback )
        {
            // The caller's callback is kept and only the user state defaults to null, unlike the
            // overloads below, which fall back to OnDownloadMessageCompleted.
            return DownloadMessageAsync( messageInboxIndex, fileName, callback, null );
        }

        public Task<long> DownloadMessageAsync( int messageInboxIndex, string fileName, object userState )
        {
            return DownloadMessageAsync( messageInboxIndex, fileName, OnDownloadMessageCompleted, userState );
        }

        public Task<long> DownloadMessageAsync( int messageInboxIndex, string fileName )
        {
            return DownloadMessageAsync( messageInboxIndex, fileName, OnDownloadMessageCompleted, null );
        }

        /// <summary>
        /// Asynchronously downloads a message to a stream.
        /// </summary>
        public Task<long> DownloadMessageAsync( int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState )
        {
            // This overload checks the stream before the index, the reverse of the file and header
            // variants. For a null stream and index 0, ArgumentNullException is thrown here.
            if ( output == null )
                throw new ArgumentNullException( "output" );
            if ( !output.CanWrite )
                throw new IOException( "Stream is not writable." );
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            // Both download overloads report completion through the same DownloadMessageCompleted
            // event with a long result, so a shared handler cannot tell from the event type alone
            // whether a file or a stream was written.
            return AsyncHelper.RunAsync<long>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.DownloadMessageToStream, new object[] { messageInboxIndex, output } );
        }

        public Task<long> DownloadMessageAsync( int messageInboxIndex, Stream output, object userState )
        {
            return DownloadMessageAsync( messageInboxIndex, output, OnDownloadMessageCompleted, userState );
        }

        public Task<long> DownloadMessageAsync( int messageInboxIndex, Stream output )
        {
            return DownloadMessageAsync( messageInboxIndex, output, OnDownloadMessageCompleted, null );
        }

        #endregion

        #region DownloadMailMessage

        /// <summary>
        /// Raises the <see cref="DownloadMailMessageCompleted"/> event.
        /// </summary>
        protected virtual void OnDownloadMailMessageCompleted( object sender, ExtendedAsyncCompletedEventArgs<MailMessage> e )
        {
            ExtendedAsyncCompletedEventHandler<MailMessage> handler = DownloadMailMessageCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously downloads a message and parses it into a <see cref="MailMessage"/>.
        /// </summary>
        public Task<MailMessage> DownloadMailMessageAsync( int messageInboxIndex, ExtendedAsyncCompletedEventHandler<MailMessage> callback, object userState )
        {
            // Only the index is checked. The parsed MailMessage returned by
            // DownloadMailMessageInternal becomes the task result.
            if ( messageInboxIndex <= 0 )
                throw new ArgumentOutOfRangeException( "messageInboxIndex", messageInboxIndex, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue ) );
            return AsyncHelper.RunAsync<MailMessage>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.DownloadMailMessage, new object[] { messageInboxIndex } );
        }

        public Task<MailMessage> DownloadMailMessageAsync( int messageInboxIndex, object userState )
        {
            return DownloadMailMessageAsync( messageInboxIndex, OnDownloadMailMessageCompleted, userState );
        }

        public Task<MailMessage> DownloadMailMessageAsync( int messageInboxIndex )
        {
            return DownloadMailMessageAsync( messageInboxIndex, OnDownloadMailMessageCompleted, null );
        }

        #endregion

        #region GetMessageInboxIndex

        /// <summary>
        /// Raises the <see cref="GetMessageInboxIndexCompleted"/> event.
        /// </summary>
        protected virtual void OnGetMessageInboxIndexCompleted( object sender, ExtendedAsyncCompletedEventArgs<int?> e )
        {
            ExtendedAsyncCompletedEventHandler<int?> handler = GetMessageInboxIndexCompleted;
            if ( handler != null )
                handler( sender, e );
        }

        /// <summary>
        /// Asynchronously returns the inbox index of the message with the given unique id.
        /// </summary>
        public Task<int?> GetMessageInboxIndexAsync( string uniqueId, ExtendedAsyncCompletedEventHandler<int?> callback, object userState )
        {
            // No argument checks run here, so a null or empty uniqueId is packed as-is and reaches
            // GetMessageInboxIndexInternal unchanged. The int? result type lets that method report
            // a missing message as null.
            return AsyncHelper.RunAsync<int?>( this, callback, userState, new ComponentPro.AsyncMethod( ExecuteAsyncMethod ), (int)AsyncMethod.GetMessageInboxIndex, new object[] { uniqueId } );
        }

        public Task<int?> GetMessageInboxIndexAsync( string uniqueId, object userState )
        {
            return GetMessageInboxIndexAsync( uniqueId, OnGetMessageInboxIndexCompleted, userState );
        }

        public Task<int?> GetMessageInboxIndexAsync( string uniqueId )
        {
            // As with every short overload, a null user state and the event-raising callback are
            // filled in, so GetMessageInboxIndexCompleted subscribers see the result.
            return GetMessageInboxIndexAsync( uniqueId, OnGetMessageInboxIndexCompleted, null );
        }

        #endregion
    }
}
