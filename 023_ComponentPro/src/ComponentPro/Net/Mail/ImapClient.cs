/*
 * Implements the core of an IMAP client component: its lifecycle, a one-operation-at-a-time lock,
 * a connection state machine, and the reading and writing of tagged IMAP commands with literals. A
 * typical call goes from ExecuteCommand through AcquireLock and EnsureAuthenticated to
 * SendCommand. SendCommand writes the line through WriteCommandCore, WriteLine and WriteLiteral,
 * reads the reply through ReadResponse, ReadResponseLine and ReadLine, and sorts the untagged
 * lines in ProcessResponse into queued update events and updates to the selected mailbox. The
 * fields state, busy, aborting and lastActivity are shared by all these steps and are partly
 * guarded by syncRoot. Writing needs state Ready and reading a tagged reply needs state Reading,
 * so the two must alternate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Text;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using ComponentPro;


namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages. In addition to managing e-mail messages, it also allows you to manage IMAP mailbox easily.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(ImapClient), "ImapClient.bmp")]
    [Description("Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages. In addition to managing e-mail messages, it also allows you to manage IMAP mailbox easily.")]
    public
    partial class ImapClient : Component
    {
        #region Fields

        /// <summary>
        /// Default port for IMAP.
        /// </summary>
        public
        const    int    DefaultPort =  143;
        /// <summary>
        /// Used as the object name in every ObjectDisposedException thrown by this class.
        /// </summary>
        internal const string ObjectName   = "ImapClient";
        private  const string TagPrefix    = "R";
        private  const int    ReservedFlag1 = 268435456;
        private  const int    ReservedFlag2 = 536870912;

        /// <summary>
        /// Chosen once in Initialize from the system ANSI code page; it encodes every command line
        /// and every string sent as a literal, and it is passed to the parsing of FLAGS lists.
        /// </summary>
        private         Encoding                        textEncoding;
        private         ImapOptions                     options;
        private         global::c_X                     context;
        /// <summary>
        /// Every byte read or written goes through this object; DropConnection closes it and
        /// ResetState sets it to null.
        /// </summary>
        private         global::c_HM                    connection;
        /// <summary>
        /// Moved only through SetState, apart from Dispose; WriteCommandCore requires Ready before
        /// a command, and ReadResponse requires Reading before a tagged or continuation reply.
        /// </summary>
        private         MailClientState                 state;
        private         MailClientTransferState         transferState;
        /// <summary>
        /// When set, AcquireLock lets only the thread held in its c_D2B back in, and ReleaseLock
        /// leaves busy alone, so an asynchronous operation keeps the lock across several calls.
        /// </summary>
        private         global::c_A                     asyncOperation;
        /// <summary>
        /// Set by AcquireLock and cleared by ReleaseLock or ResetState; a second caller that finds
        /// it true gets ImapException with status NotFinished.
        /// </summary>
        private         bool                            busy;
        /// <summary>
        /// While true, each literal read or write loop throws OperationCancelled on its next chunk,
        /// and ResetActivityTimer stops refreshing lastActivity so that CheckTimeout can apply
        /// abortTimeout.
        /// </summary>
        private         bool                            aborting;
        /// <summary>
        /// Environment.TickCount value of the last read or write step; CheckTimeout measures
        /// elapsed time from it.
        /// </summary>
        private         int                             lastActivity;
        /// <summary>
        /// Checked by EnsureConnected; cleared by DropConnection and ResetState.
        /// </summary>
        private         bool                            connected;
        /// <summary>
        /// Checked by EnsureAuthenticated, which every ExecuteCommand call runs before it sends
        /// anything.
        /// </summary>
        private         bool                            authenticated;
        private         string                          greeting;
        private         MailClientAuthenticationMethod[] supportedAuthMethods;
        private         MailClientAuthenticationMethod[] allowedAuthMethods;
        private         ImapFeatures                    serverFeatures;
        private         bool                            idling;
        /// <summary>
        /// When null, ProcessResponse skips both the FLAGS handling and the forwarding of EXPUNGE,
        /// EXISTS, RECENT and similar lines to the mailbox.
        /// </summary>
        private         Mailbox                         currentMailbox;
        /// <summary>
        /// Filled by ProcessResponse with ImapUpdateEventArgs items; ResetState replaces it with a
        /// new empty queue, which drops anything not yet taken out.
        /// </summary>
        private         Queue                           pendingUpdates;
        private         int                             nextTag;
        private         string                          userName;
        private         string                          password;
        private         string                          selectedMailboxName;
        private         bool                            readOnly;
        private         global::c_KI                    socketFactory;
        private         int                             instanceId;
        private static  int                             instanceCounter;
        private         ISynchronizeInvoke              synchronizingObject;

        /// <summary>
        /// Milliseconds without activity before CheckTimeout throws Timeout; 60000 is one minute,
        /// and zero or less turns the check off.
        /// </summary>
        private         int                             timeout        = 60000;
        /// <summary>
        /// Milliseconds allowed, once aborting is set, before CheckTimeout throws
        /// OperationCancelled; zero or less turns this check off.
        /// </summary>
        private         int                             abortTimeout   = 3000;
        private readonly object                         syncRoot       = new object();
        /// <summary>
        /// Intersected with serverFeatures, so LITERAL+ is used in WriteCommandCore only when the
        /// server reports it and it is also enabled here.
        /// </summary>
        private         ImapFeatures                    enabledFeatures = ImapFeatures.UniqueIdPlus | ImapFeatures.LiteralPlus | ImapFeatures.Idle | ImapFeatures.Xlist;
        private         global::c_JI                    reportMode     = global::c_JI.ExceptionThrown;

        private         int                             port;
        private         string                          lastCommand;
        private         string                          hostName;
        #endregion

        #region Event handlers

        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler1;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler2;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler3;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler4;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler5;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler6;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler7;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler8;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler9;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler10;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler11;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler12;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler13;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler14;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler15;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler16;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler17;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler18;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler19;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler20;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler21;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler22;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler23;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler24;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler25;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler26;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler27;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler28;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler29;
        private EventHandler<AsyncMethodCompletedEventArgs> completedHandler30;

        private CommandResponseEventHandler commandResponseHandler;
        private ImapListProcessingEventHandler listProcessingHandler;
        private MailClientStateChangedEventHandler stateChangedHandler;
        private ImapProgressEventHandler progressHandler;
        private ImapUpdateEventHandler updateHandler;
        private ComponentPro.Security.CertificateReceivedEventHandler certificateReceivedHandler;
        private ComponentPro.Security.CertificateRequiredEventHandler certificateRequiredHandler;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Instantiates a new instance of <see cref="ImapClient"/> object.
        /// </summary>
        public
        ImapClient()
        {
            Initialize();
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="ImapClient"/> object.
        /// </summary>
        /// <param name="container"><see cref="IContainer"/> to which the instance will be added to. </param>
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is null.</exception>
        public
        ImapClient(IContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            // The null check comes first, so a null container throws before Initialize has taken a
            // number from instanceCounter.
            Initialize();
            container.Add(this);
        }

        #endregion

        
        /// <summary>
        /// Runs from both constructors: it rejects Windows CE, picks the text encoding, takes a
        /// unique instance number and puts every per-connection field into its starting state.
        /// </summary>
        private
        void Initialize()
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
                throw new NotSupportedException(global::c_IM.c_E9E);
            string codePage;
            // Maps the Windows ANSI code page to an IANA charset name; for example 1252 gives
            // iso-8859-1 and 1251 keeps windows-1251, while 1256 and 1258 both give utf-8. Any
            // code page not listed leaves codePage null, and the next line then falls back to
            // Encoding.Default.
            switch (Encoding.Default.CodePage) {
            case 1250:
                codePage = "iso-8859-2";
                break;
            case 1251:
                codePage = "windows-1251";
                break;
            case 1252:
                codePage = "iso-8859-1";
                break;
            case 1253:
                codePage = "iso-8859-7";
                break;
            case 1254:
                codePage = "iso-8859-9";
                break;
            case 1255:
                codePage = "iso-8859-8";
                break;
            case 1256:
                codePage = "utf-8";
                break;
            case 1257:
                codePage = "iso-8859-13";
                break;
            case 1258:
                codePage = "utf-8";
                break;
            case 874:
                codePage = "iso-8859-11";
                break;
            default: 
                codePage = null;
                break;
            }
            textEncoding = codePage != null ? Encoding.GetEncoding(codePage) : Encoding.Default;
            // Interlocked.Increment keeps the numbers unique even when instances are created on
            // several threads at once; the first instance gets 1.
            instanceId = Interlocked.Increment(ref instanceCounter);
            ResetState();
        }

        /// <summary>
        /// Releases the resources used by the client.
        /// </summary>
        protected override
        void Dispose(bool disposing)
        {
            // The state switches to Disposed under syncRoot, so AcquireLock and SetState on other
            // threads see it at once; a second Dispose finds Disposed already set and raises no
            // second StateChanged event.
            MailClientState prevState;
            lock (syncRoot) {
                if (state != MailClientState.Disposed) {
                    prevState = state;
                    state = MailClientState.Disposed;
                    OnStateChanged(new MailClientStateChangedEventArgs(prevState, MailClientState.Disposed));
                }
            }
            // Since state is already Disposed, DropConnection here only closes the connection,
            // clears connected and ends any transfer state, and skips its SetState and ResetState
            // branch. The finalizer path (disposing false) resets the fields without touching the
            // connection.
            if (disposing)
                DropConnection();
            else
                ResetState();
            base.Dispose(disposing);
        }

        private
        void DropConnection()
        {
            // Copied to a local so that a ResetState on another thread, which nulls the field,
            // cannot make the null check and the call see different values.
            global::c_HM currentConnection = connection;
            if (currentConnection != null)
                currentConnection.c_G9E();
            connected = false;
            // Raises a progress event only if a transfer was under way, because SetTransferState
            // returns early when the state is already None.
            SetTransferState(null, null, MailClientTransferState.None, 0);
            // SetState would throw ObjectDisposedException from Disposed, so the state change and
            // the reset are skipped once the object is disposed.
            if (state != MailClientState.Disposed) {
                SetState(MailClientState.Disconnected);
                ResetState();
            }
        }

        private
        void ResetState()
        {
            // Everything goes back to its value for a fresh, unconnected client: nextTag returns
            // to 1, and allowedAuthMethods shares the same empty array as supportedAuthMethods.
            lock (syncRoot) {
                connection = null;
                asyncOperation = null;
                busy = false;
                aborting = false;
                lastActivity = 0;
                connected = false;
                authenticated = false;
                greeting = null;
                supportedAuthMethods = new MailClientAuthenticationMethod[0];
                allowedAuthMethods = supportedAuthMethods;
                serverFeatures = ImapFeatures.None;
                idling = false;
                currentMailbox = null;
                pendingUpdates = new Queue();
                nextTag = 1;
                userName = null;
                password = null;
                hostName = null;
                port = 0;
                lastCommand = null;
                selectedMailboxName = null;
                readOnly = false;
            }
        }

        private
        void AcquireLock()
        {
            // Re-entry is allowed only for the thread that owns a pending asynchronous operation.
            // Otherwise a busy client throws NotFinished before the disposed check runs, so a call
            // that overlaps Dispose reports the pending operation rather than the disposal.
            lock (syncRoot) {
                if (asyncOperation != null) {
                    if (asyncOperation.c_D2B != Thread.CurrentThread) {
                        c_TQE(TraceEventType.Error, global::c_OM.Info, "Another operation is pending.");
                        throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
                    }
                    return;
                }
                if (busy) {
                    c_TQE(TraceEventType.Error, global::c_OM.Info, "Another operation is pending.");
                    throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
                }
                if (state == MailClientState.Disposed)
                    throw new ObjectDisposedException(ObjectName, "ImapClient object was disposed.");
                busy = true;
            }
        }

        private
        void ReleaseLock()
        {
            c_T8E();
            lock (syncRoot) {
                if (asyncOperation != null)
                    return;
                // An unlocked client is tolerated only when it is Disconnected. For example, a
                // socket error inside WriteLine calls DropConnection, which runs ResetState and
                // clears busy, and the ReleaseLock in ExecuteCommand's finally block must then not
                // throw.
                if (!busy && state != MailClientState.Disconnected) {
                    c_TQE(TraceEventType.Error, global::c_OM.Info, "ImapClient object is not locked.");
                    throw new InvalidOperationException("ImapClient object is not locked.");
                }
                busy = false;
                aborting = false;
            }
        }

        private
        void ResetActivityTimer()
        {
            // While aborting, lastActivity stays frozen, so CheckTimeout's abortTimeout counts
            // from the last activity before the abort and is not pushed forward by later chunks.
            if (!aborting)
                lastActivity = Environment.TickCount;
        }

        internal
        void CheckTimeout()
        {
            // Example: with lastActivity 1000 and TickCount 62001, ms is 61001, which exceeds
            // 60000, so Timeout is thrown. With aborting set and ms 3500, OperationCancelled is
            // thrown instead. The timeout test runs first, so it wins when both limits are passed.
            int ms;
            lock (syncRoot) {
                ms = Environment.TickCount-lastActivity;
                if (timeout > 0 && ms > timeout)
                    throw new ImapException("Timeout exceeded.", MailClientExceptionStatus.Timeout);
                if (aborting && abortTimeout > 0 && ms > abortTimeout)
                    throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
            }
        }

        internal
        void WaitForCompletion(IAsyncResult asyncResult)
        {
            // Polls every 50 ms, with exitContext set to true, so that CheckTimeout can end the
            // wait by throwing Timeout or OperationCancelled while the operation is still pending.
            while (!asyncResult.AsyncWaitHandle.WaitOne(50, true))
                CheckTimeout();
        }

        private
        void HandleException(Exception exception)
        {
            // Only a failure caused by disposing mid-operation is turned into an ImapException
            // with OperationFailure. Any other exception, including ObjectDisposedException
            // itself, just returns here, and the caller rethrows it unchanged.
            c_TQE(TraceEventType.Error, global::c_OM.Info, exception.ToString());
            if (state == MailClientState.Disposed && !(exception is ObjectDisposedException))
                throw new ImapException("ImapClient object was disposed while an operation was in progress.", exception, MailClientExceptionStatus.OperationFailure);
        }

        private
        void SetTransferState(MailMessage message, Stream stream, MailClientTransferState newState, int total)
        {
            // The early return stops repeated events when the state does not change; the event
            // that does fire reports zero bytes done, with total as the expected size.
            if (transferState == newState)
                return;
            lock (syncRoot)
                transferState = newState;
            OnProgress(new ImapProgressEventArgs(transferState, 0, 0, total, message, stream));
        }

        private
        void SetState(MailClientState newState)
        {
            if (state == newState)
                return;
            MailClientState prevState = state;
            // From Disconnected the only allowed moves are to Connecting and Disposed; a Disposed
            // client throws on any change; from any other state every move is allowed except back
            // to Connecting. Asking for the current state returns before this table is reached.
            switch (prevState) {
            case MailClientState.Disconnected:
                switch (newState) {
                case MailClientState.Connecting:
                case MailClientState.Disposed:
                    state = newState;
                    OnStateChanged(new MailClientStateChangedEventArgs(prevState, newState));
                    break;
                default:
                    throw new InvalidOperationException("Not connected to the server.");
                }
                break;
            case MailClientState.Disposed:
                throw new ObjectDisposedException(ObjectName);
            default:
                if (newState == MailClientState.Connecting)
                    throw new InvalidOperationException("Already connected to the server.");
                state = newState;
                OnStateChanged(new MailClientStateChangedEventArgs(prevState, newState));
                break;
            }
        }

        private
        void EnsureConnected()
        {
            if (!connected)
                throw new InvalidOperationException("Not connected to the server.");
        }

        private
        void EnsureAuthenticated()
        {
            EnsureConnected();
            if (!authenticated)
                throw new ImapException("The operation cannot be performed before a successful login.", MailClientExceptionStatus.LoginRequired);
        }

        private
        void ProcessResponse(string command, ImapResponse response)
        {
            // Throws on a tagged NO or BAD; the three-argument overload lets the caller decide.
            ProcessResponse(command, response, true);
        }

        private
        void ProcessResponse(string command, ImapResponse response, bool throwOnError)
        {
            if (response == null)
                throw new ArgumentNullException("response");
            // Each untagged line is examined in order, and its index i goes into every queued
            // ImapUpdateEventArgs so a handler can find the line inside the response.
            ImapResponseLine[] responseLines = response.c_P9E();
            for (int i = 0; i < responseLines.Length; i++) {
                ImapResponseLine line = responseLines[i];
                string code = line.Code;
                // An OK line that carries one of these four optional codes is handled as that
                // code, so, for example, OK with UIDVALIDITY reaches the mailbox update below
                // rather than being queued as Success.
                if (code == "OK") {
                    switch (line.OptionalCode) {
                    case "UIDVALIDITY":
                    case "PERMANENTFLAGS":
                    case "UNSEEN":
                    case "UIDNEXT":
                        code = line.OptionalCode;
                        break;
                    }
                }
                // Cases that end in break (EXPUNGE, EXISTS, RECENT, UIDVALIDITY, UIDNEXT, UNSEEN)
                // go on to the mailbox update after the switch; cases that use continue skip it.
                switch (code) {
                case "EXPUNGE":
                    // EXPUNGE is rejected during FETCH, STORE and SEARCH, and also when command is
                    // null, which is how WriteCommandCore processes lines that arrived before a
                    // new command was sent.
                    if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null)
                        throw new ImapException("Unexpected IMAP EXPUNGE response.", MailClientExceptionStatus.InvalidResponse);
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.MessageRemoved, response, i, command == "EXPUNGE"));
                    break;
                case "EXISTS":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.MessageCountChange, response, i, command == "SELECT" || command == "EXAMINE"));
                    break;
                case "RECENT":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.NewMessage, response, i, command == "SELECT" || command == "EXAMINE"));
                    break;
                case "UIDVALIDITY":
                case "UIDNEXT":
                case "UNSEEN":
                    break;
                case "FLAGS":
                case "PERMANENTFLAGS":
                    // Only a FLAGS value that parses to exactly one parenthesized list is applied
                    // to the mailbox; the Deleted flag is always removed from it first.
                    if (currentMailbox == null)
                        continue;
                    string commandData = line.Parameters;
                    global::c_JM respons = global::c_JM.c_Z2C(commandData, response, textEncoding);
                    if (respons.c_Y9C != 1)
                        continue;
                    respons = respons.c_R9E(0) as global::c_JM;
                    if (respons == null)
                        continue;
                    ImapMessageFlags flags = global::c_MM.c_S9E(respons) & ~ImapMessageFlags.Deleted;
                    currentMailbox.c_T9E(code, flags);
                    continue;
                case "FETCH":
                    // FETCH lines that answer the FETCH or UID FETCH being run are its own
                    // results, so only FETCH lines that arrive during other commands are queued as
                    // MessageInfo updates.
                    if (command != "FETCH" && command != "UID FETCH")
                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.MessageInfo, response, i, false));
                    continue;
                case "BYE":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.ClosingConnection, response, i, command == "LOGOUT"));
                    continue;
                case "ALERT":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.Alert, response, i, false));
                    continue;
                case "NO":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.Failure, response, i, false));
                    continue;
                case "BAD":
                    pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.ProtocolError, response, i, false));
                    continue;
                case "OK":
                    // An untagged OK is queued as Success when it is not the last line, or at any
                    // position when the response type is c_GM.C or c_GM.D.
                    if (i < responseLines.Length-1 || response.c_V9E == c_GM.C || response.c_V9E == c_GM.D)
                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(ImapUpdateEvent.Success, response, i, false));
                    continue;
                default:
                    continue;
                }
                if (currentMailbox != null) {
                    string responseData = line.Parameters;
                    currentMailbox.c_U9E(code, responseData, command);
                }
            }
            // After the lines, the status of the response as a whole is checked: Ok requires c_V9E
            // to be zero, a continuation is valid only when c_GM.B was expected, NO and BAD throw
            // only when throwOnError is true, and any unknown code throws ProtocolError.
            switch (response.Code) {
            case ImapResponseCode.Ok:
                if (response.c_V9E != 0)
                    throw new ImapException("Server response ended prematurely.", MailClientExceptionStatus.InvalidResponse);
                goto case ImapResponseCode.Unsolicited;
            case ImapResponseCode.ContinuationRequest:
                if (response.c_V9E != c_GM.B)
                    throw new ImapException("Unexpected continuation request received from the server.", MailClientExceptionStatus.InvalidResponse);
                goto case ImapResponseCode.Unsolicited;
            case ImapResponseCode.No:
            case ImapResponseCode.Bad:
                if (throwOnError)
                    throw new ImapException(response);
                goto case ImapResponseCode.Unsolicited;
            case ImapResponseCode.Unsolicited:
                break;
            default:
                throw new ImapException(string.Format(CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.c_Z9E), MailClientExceptionStatus.ProtocolError);
            }
        }

        private
        ImapResponse ExecuteCommand(string command, params object[] args)
        {
            // AcquireLock comes before the try block so that a failed lock attempt does not reach
            // the finally block and release a lock held by someone else.
            AcquireLock();
            try {
                EnsureAuthenticated();
                return SendCommand(command, args);
            }
            catch (Exception ex) {
                HandleException(ex);
                throw;
            }
            finally {
                ReleaseLock();
            }
        }

        private
        ImapResponse SendCommand(string command, params object[] args)
        {
            // The tag returned by WriteCommand is the one ReadResponse waits for; untagged lines
            // before it are gathered into the same response.
            string commandID = WriteCommand(null, command, args);
            ImapResponse response = ReadResponse(command, c_GM.A, commandID, false);
            ProcessResponse(command, response);
            return response;
        }

        private
        ImapResponse SendCommand(bool throwOnError, string command, params object[] args)
        {
            // Same as the overload above, except that a tagged NO or BAD comes back as a response
            // instead of throwing.
            string commandID = WriteCommand(null, command, args);
            ImapResponse response = ReadResponse(command, c_GM.A, commandID, false);
            ProcessResponse(command, response, throwOnError);
            return response;
        }

        private
        string WriteCommand(MailMessage message, string command, params object[] args)
        {
            return WriteCommandCore(message, command, null, args);
        }

        private
        string WriteCommandCore(MailMessage message, string command, string logText, params object[] args)
        {
            // A command may start only from Ready; Sending or Reading means an earlier exchange
            // has not finished.
            switch (state) {
            case MailClientState.Ready:
                break;
            case MailClientState.Disposed:
                throw new ObjectDisposedException(ObjectName);
            default:
                throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
            }     
            // Before a new tag is used, any lines already waiting on the connection are read
            // without a tag and processed with a null command. ReadResponse returns null when
            // c_GNC(1) reports nothing, so this step is skipped on an idle connection.
            ImapResponse response = ReadResponse(command, c_GM.C, null, false);
            if (response != null)
                ProcessResponse(null, response);

            StringBuilder textBuilder = new StringBuilder();
            string commandID = c_IAF();
            // The line starts as the tag, a space and the command name; each argument adds its own
            // leading space below.
            textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", commandID, command);

            // corrected stops the space after an opening-parenthesis marker. Example: arguments
            // c_MAF, a, b, c_LAF give " (" then "a", then " b", then a space that the closing
            // marker removes before appending ')', so the line ends in "(a b)", with a and b as
            // their escaped forms.
            bool corrected = false;
            for (int i = 0; i < args.Length; i++) {
                if (!corrected)
                    textBuilder.Append(' ');
                else
                    corrected = false;
                object arg = args[i];
                var nArg = arg as global::c_NM;
                if (nArg != null) {
                    if ((object)nArg == global::c_NM.c_MAF) {
                        textBuilder.Append('(');
                        corrected = true;
                        continue;  
                    }
                    if ((object)nArg == global::c_NM.c_LAF) {
                        textBuilder.Remove(textBuilder.Length-1, 1);
                        textBuilder.Append(')');
                        continue;
                    }
                }
                string strArg = arg as String;
                Stream streamArg = null;
                bool escape = false;
                if (strArg != null) {
                    escape = false;
                    // Strings longer than 1024 characters (64<<4) always go as literals; shorter
                    // ones go through c_PAF, and a null result also forces a literal. Strings
                    // never report upload progress, because escape stays false.
                    if (strArg.Length > (64<<4)) {
                        streamArg = new MemoryStream(textEncoding.GetBytes(strArg), false);
                        strArg = null;
                    }
                    else {
                        string escaped = global::c_MM.c_PAF(strArg);
                        if (escaped == null) {
                            streamArg = new MemoryStream(textEncoding.GetBytes(strArg), false);
                            strArg = null;
                        }
                        else
                            strArg = escaped;
                    }
                }
                else {
                    // Streams and byte arrays are sent as literals with progress reporting; any
                    // other object is written as its ToString text, and an empty text becomes a
                    // pair of quotes.
                    escape = true;
                    streamArg = arg as Stream;
                    if (streamArg == null) {
                        byte[] bytesArg = arg as byte[];
                        if (bytesArg != null)
                            streamArg = new MemoryStream(bytesArg, false);
                    }
                    if (streamArg == null) {
                        strArg = arg.ToString();
                        if (strArg.Length == 0)
                            strArg = "\"\"";
                    }
                }
                if (streamArg == null)
                    textBuilder.Append(strArg);
                else {
                    long length = streamArg.Length;
                    // WriteLiteral takes an int length, so longer streams are refused here; the
                    // stream must support Length.
                    if (length > int.MaxValue)
                        throw new ImapException("Stream is too long.", MailClientExceptionStatus.OperationFailure);
                    textBuilder.Append('{');
                    textBuilder.Append(length);
                    // Without LITERAL+ on both sides, the line is sent ending in "{n}" and the
                    // code waits for the server's continuation before sending the bytes. With it,
                    // "{n+}" lets the bytes follow at once. For example, a 2000-byte literal sends
                    // "tag CMD {2000}", waits for "+", then sends the 2000 bytes.
                    if ((serverFeatures & enabledFeatures & ImapFeatures.LiteralPlus) == 0) {
                        textBuilder.Append("}");
                        WriteLine(textBuilder.ToString());
                        // Whatever comes after the literal starts a new line buffer; if the
                        // literal was the last argument, the final WriteLine sends only CRLF,
                        // which ends the command line.
                        textBuilder.Length = 0;
                        response = ReadResponse(command, c_GM.B, commandID, false);
                        ProcessResponse(null, response);
                        SetState(MailClientState.Sending);
                    }
                    else {
                        textBuilder.Append("+}");
                        WriteLine(textBuilder.ToString());
                        textBuilder.Length = 0;
                    }
                    WriteLiteral(message, streamArg, (int)length, escape);
                }
            }
            // When logText is given, c_UAF receives it in place of the final line that was
            // actually sent.
            WriteLine(textBuilder.ToString(), logText);
            return commandID;
        }

        /// <summary>
        /// Copies exactly length bytes from the stream in chunks of up to 4096 bytes; for example,
        /// 10000 bytes go as 4096, 4096 and 1808. Abort is checked before each chunk, and a stream
        /// that runs dry early throws InvalidOperationException. The finally block returns the
        /// transfer state to None even after a failure.
        /// </summary>
        private
        void WriteLiteral(MailMessage message, Stream stream, int length, bool reportProgress)
        {
            if (reportProgress)
                SetTransferState(message, stream, MailClientTransferState.Uploading, length);
            try {
                int totalWritten = 0;
                const int bufferLen = 1<<12;
                byte[] buffer = new byte[bufferLen];
                while (totalWritten < length) {
                    if (aborting)
                        throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
                    ResetActivityTimer();
                    int read = stream.Read(buffer, 0, Math.Min(bufferLen, length-totalWritten));
                    if (read == 0)
                        throw new InvalidOperationException("Not enough data in a stream.");
                    connection.c_TAF(buffer, 0, read);
                    totalWritten += read;
                    if (reportProgress)
                        OnProgress(new ImapProgressEventArgs(transferState, totalWritten, read, length, message, stream));
                }
            }
            finally {
                if (reportProgress)
                    SetTransferState(message, stream, MailClientTransferState.None, 0);
            }
            c_UAF(length);
        }

        private
        ImapResponse ReadResponse(string command, c_GM responseType, string tag, bool keepState)
        {
            // A c_GM.C read is optional: it returns null at once when c_GNC(1) is false, and
            // otherwise moves to Reading itself; every other type requires that a command already
            // left the state at Reading.
            if (responseType == c_GM.C) {
                if (!connection.c_GNC(1))
                    return null;
                SetState(MailClientState.Reading);
            }
            else {
                switch (state) {
                case MailClientState.Reading:
                    break;
                case MailClientState.Disposed:
                    throw new ObjectDisposedException(ObjectName);
                default:
                    throw new InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
                }
            }
            var lines = new ArrayList();
            var literals = new ArrayList();
            // For FETCH, UID FETCH, LIST and LSUB, each untagged line also raises a
            // list-processing event with a 1-based running index.
            ImapListProcessingType eventType = ImapListProcessingType.MessageList;
            bool isListCommand = false;
            switch (command) {
            case "FETCH":
            case "UID FETCH":
                eventType = ImapListProcessingType.MessageList;
                isListCommand = true;
                break;
            case "LIST":
            case "LSUB":
                eventType = ImapListProcessingType.FolderList;
                isListCommand = true;
                break;
            }
            int eventIndex = 0;
            while (true) {
                string lineStr = ReadResponseLine(command, literals);
                // The tagged line ends the response: the state goes back to Ready and the tag plus
                // one space is cut off, so for a tag T1 the line "T1 OK done" becomes "OK done". A
                // c_GM.D read becomes c_GM.A here.
                if (tag != null && lineStr.StartsWith(tag)) {
                    if (responseType == c_GM.D)
                        responseType = c_GM.A;
                    SetState(MailClientState.Ready);
                    if (lineStr.Length <= tag.Length || lineStr[tag.Length] != ' ')
                        throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
                    lineStr = lineStr.Substring(tag.Length+1);
                    var response = new ImapResponse(lines, lineStr, responseType, literals);
                    return response;
                }
                // A continuation request also ends the read; a c_GM.D read becomes c_GM.B, and the
                // state moves to Sending unless keepState asks to keep it.
                if (lineStr.StartsWith("+ ") || lineStr == "+") {
                    if (responseType == c_GM.D)
                        responseType = c_GM.B;
                    if (!keepState)
                        SetState(MailClientState.Sending);
                    return new ImapResponse(lines, lineStr, responseType, literals);
                }
                if (lineStr.StartsWith("* ")) {
                    // "* " alone has length 2, so an untagged line with nothing after the prefix
                    // is rejected; any line with none of the three prefixes is rejected as well.
                    if (lineStr.Length < 3)
                        throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
                    lines.Add(lineStr);
                    if (isListCommand)
                        OnListProcessing(new ImapListProcessingEventArgs(command, lineStr, eventType, ++eventIndex));
                }
                else
                    throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
                // A c_GM.C read has no tag to wait for, so it stops as soon as c_GNC(1) is false
                // and returns the lines without a status line.
                if (responseType == c_GM.C && !connection.c_GNC(1))
                    break;
            }
            return new ImapResponse(lines, null, responseType, literals);
        }
        
        /// <summary>
        /// A line ending in "}" announces a literal of that many bytes. The bytes are read into
        /// literals, and the marker is renumbered to the literal's index, with the next line
        /// appended. Example: "* 1 FETCH (BODY[] {342}", then 342 bytes, then ")" gives "* 1 FETCH
        /// (BODY[] {0})" with the bytes in literals[0]. This repeats while the next line also ends
        /// in "}".
        /// </summary>
        private
        string ReadResponseLine(string command, ArrayList literals)
        {
            string line = ReadLine();
            if (line.Length < 1)
                throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
            if (!line.EndsWith("}"))
                return line;

            StringBuilder lines = new StringBuilder();
            do {
                // The search for '{' starts just before the closing brace, and the brace after it
                // must be the last character, so only a marker at the very end of the line counts.
                int num = line.LastIndexOf('{', line.Length-2);
                if (num < 0)
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                int end = line.IndexOf('}', num+1);
                if (end != (line.Length-1))
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                int length;
                try {
                    length = int.Parse(line.Substring(num+1, line.Length-num-2), CultureInfo.InvariantCulture);
                }
                catch(OverflowException){
                    length = 0;
                }
                catch(FormatException){
                    length = 0;
                }
                // A negative count such as "{-5}" parses but is refused.
                if (length < 0)
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                byte[] buf;
                if (length > 0) {
                    // Progress is reported only for FETCH and UID FETCH literals over 128 bytes
                    // (1<<7), so small header values raise no download events.
                    bool communicate = false;
                    switch (command) {
                    case "FETCH":
                    case "UID FETCH":
                        if (length > 1<<7)
                            communicate = true;
                        break;
                    }
                                                                       
                    int totalRead = 0;
                    if (communicate)
                        SetTransferState(null, null, MailClientTransferState.Downloading, length);
                    try {
                        // Reads go in chunks of at most 64 KB (1<<16), or the literal's own size
                        // if that is smaller, and are gathered in a MemoryStream.
                        byte[] chunk = new byte[Math.Min(1<<16, length)];
                        MemoryStream received = new MemoryStream(chunk.Length);
                        while (totalRead < length) {
                            if (aborting)
                                throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
                            ResetActivityTimer();
                            int read = connection.c_HRE(chunk, 0, Math.Min(chunk.Length, length-totalRead));
                            received.Write(chunk, 0, read);
                            totalRead += read;
                            if (communicate)
                                OnProgress(new ImapProgressEventArgs(transferState, totalRead, read, length, null, null));
                        }
                        buf = received.ToArray();
                    }
                    finally {
                        if (communicate)
                            SetTransferState(null, null, MailClientTransferState.None, 0);
                    }
                    c_GBF(length);
                }
                else
                    buf = new byte[]{};
                // Everything from the '{' on is replaced by the index of the literal; a
                // zero-length literal still takes an index, with an empty array.
                line = line.Substring(0, num) + "{" + literals.Count + "}";
                lines.Append(line);
                literals.Add(buf);
                line = ReadLine();
            } while (line.EndsWith("}"));
            lines.Append(line);
            return lines.ToString();
        }

        private
        void WriteLine(string text)
        {
            WriteLine(text, null);
        }

        private
        void WriteLine(string text, string logText)
        {
            try {
                // The state goes Sending, then Reading once the line is written; from
                // Disconnected, SetState throws "Not connected" before any byte is sent.
                SetState(MailClientState.Sending);
                ResetActivityTimer();
                // CRLF is appended here, so callers pass text without a line ending; the bytes
                // come from textEncoding, like the literals.
                byte[] line = textEncoding.GetBytes(text+"\r\n");
                connection.c_TAF(line, 0, line.Length);
                if (!string.IsNullOrEmpty(logText))
                    c_UAF(logText);
                else
                    c_UAF(text);
                SetState(MailClientState.Reading);
            }
            catch (ImapException ex) {
                // Only a ConnectionClosed failure drops the connection; any other ImapException is
                // rethrown with the connection left open.
                if (ex.Status == MailClientExceptionStatus.ConnectionClosed)
                    DropConnection();
                throw; 
            }
            catch (SocketException ex) {
                // A socket error always drops the connection and is rethrown as ImapException with
                // status SocketError, with the original kept as the inner exception.
                DropConnection();
                throw new ImapException(ex.Message, ex, MailClientExceptionStatus.SocketError);
            }
        }

        private
        string ReadLine()
        {
            try {
                // Every line read refreshes the activity timer, unless aborting, so a slow but
                // steady server does not hit the timeout.
                SetState(MailClientState.Reading);
                ResetActivityTimer();
                int length;
                // The length output of c_IBF is not used; only the returned line is passed on.
                string line = connection.c_IBF(out length);
                c_GBF(line);
                return line;
            }
            catch (ImapException ex) {
                // Same failure handling as WriteLine: the connection is dropped on
                // ConnectionClosed or on a socket error, which also resets busy and state, as
                // ReleaseLock expects.
                if (ex.Status == MailClientExceptionStatus.ConnectionClosed)
                    DropConnection();
                throw; 
            }
            catch (SocketException ex) {
                DropConnection();
                throw new ImapException(ex.Message, ex, MailClientExceptionStatus.SocketError);
            }
        }

    }
}
