/*
 * Implements the protocol core of an IMAP client component: commands become tagged text lines sent
 * over the channel, and the server's reply lines are gathered into an ImapResponse and then
 * processed. ExecuteCommand wraps each exchange in BeginOperation and EndOperation so that only
 * one operation runs at a time. SendCommand pairs WriteCommandCore with ReadResponse and
 * ProcessResponse, and ProcessResponse turns untagged data into folder changes and queued update
 * events. SetState enforces the allowed moves between Ready, Sending, Reading, Disconnected and
 * Disposed. Shared flags are changed under a lock on c_BW, and every read or write refreshes the
 * activity time that CheckTimeout measures against.
 */
namespace ComponentPro.Net.Mail
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net.Sockets;
    using System.Globalization;
    using System.Collections;
    using System.Text;
    using System.IO;
    using System.Threading;
    using ComponentPro.Diagnostics;
    using ComponentPro;
    using ComponentPro.Security;

    /// <summary>
    /// Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages.
    /// In addition to managing e-mail messages, it also allows you to manage IMAP mailbox easily.
    /// </summary>
    [Description("Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages. In " +
        "addition to managing e-mail messages, it also allows you to manage IMAP mailbox " +
        "easily.")]
    [ToolboxBitmap(typeof(Imap), "Imap.bmp")]
    [ToolboxItem(true)]
    public partial class Imap : Component, c_R
    {
        #region Constants

        internal const String ObjectName = "Imap";
        private const String SpecialCharacters = "(){%*\"\\]";
        /// <summary>
        /// Prefix of every command tag built by NextTag, so the first tag after a reset is
        /// "R00001".
        /// </summary>
        private const String TagPrefix = "R";
        private const Int32 Size256MB = 268435456;
        private const Int32 Size512MB = 536870912;
        /// <summary>
        /// The default IMAP port number.
        /// </summary>
        public const Int32 DefaultPort = 143;

        /// <summary>
        /// The default IMAP port number when using SSL.
        /// </summary>
        public const Int32 DefaultImplicitSslPort = 993;

        #endregion

        #region Fields

        private AsyncOperation asyncOperation;
        private AsyncCompletedEventHandler asyncCompleted1;
        private ExtendedAsyncCompletedEventHandler<String> stringCompleted1;
        private ExtendedAsyncCompletedEventHandler<String> stringCompleted2;
        private AsyncCompletedEventHandler asyncCompleted2;
        private ExtendedAsyncCompletedEventHandler<ImapResponse> responseCompleted;
        private AsyncCompletedEventHandler asyncCompleted3;
        private ExtendedAsyncCompletedEventHandler<Boolean> booleanCompleted1;
        private AsyncCompletedEventHandler asyncCompleted4;
        private AsyncCompletedEventHandler asyncCompleted5;
        private AsyncCompletedEventHandler asyncCompleted6;
        private AsyncCompletedEventHandler asyncCompleted7;
        private ExtendedAsyncCompletedEventHandler<Int64> int64Completed1;
        private ExtendedAsyncCompletedEventHandler<MailMessage> mailMessageCompleted;
        private ExtendedAsyncCompletedEventHandler<Int64> int64Completed2;
        private ExtendedAsyncCompletedEventHandler<Object> objectCompleted;
        private ExtendedAsyncCompletedEventHandler<ImapMessage> imapMessageCompleted;
        private EventHandler<CommandResponseEventArgs> commandResponseHandler;
        private EventHandler<ImapListProcessingEventArgs> listProcessingHandler;
        private EventHandler<MailClientStateChangedEventArgs> stateChangedHandler;
        private EventHandler<ImapProgressEventArgs> progressHandler;
        private EventHandler<ImapUpdateEventArgs> updateHandler;
        private EventHandler<CertificateReceivedEventArgs> certificateReceivedHandler;
        private EventHandler<CertificateRequiredEventArgs> certificateRequiredHandler;
        private ExtendedAsyncCompletedEventHandler<ImapMessageCollection> messageCollectionCompleted;
        private ExtendedAsyncCompletedEventHandler<Boolean> booleanCompleted2;
        private ExtendedAsyncCompletedEventHandler<FolderCollection> folderCollectionCompleted;
        private AsyncCompletedEventHandler asyncCompleted8;
        private AsyncCompletedEventHandler asyncCompleted9;
        private AsyncCompletedEventHandler asyncCompleted10;
        private AsyncCompletedEventHandler asyncCompleted11;
        private AsyncCompletedEventHandler asyncCompleted12;
        private ExtendedAsyncCompletedEventHandler<Folder> folderCompleted;
        private AsyncCompletedEventHandler asyncCompleted13;
        private AsyncCompletedEventHandler asyncCompleted14;
        private ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> copyMessageCompleted;
        private AsyncCompletedEventHandler asyncCompleted15;
        private ExtendedAsyncCompletedEventHandler<String> stringCompleted3;
        private ExtendedAsyncCompletedEventHandler<String> stringCompleted4;
        private AsyncCompletedEventHandler asyncCompleted16;
        /// <summary>
        /// Static count shared by all instances, kept apart from the per-instance instanceNumber
        /// below.
        /// </summary>
        private static Int32 instanceCounter;
        private Int32 instanceNumber;
        private String hostName;
        private String userName;
        private Int32 portNumber;
        private Encoding encoding;
        private ImapConfig config;
        /// <summary>
        /// Built from hostName, userName, portNumber and encoding, and used by the channel calls
        /// that follow: every command is converted to bytes with encoding before it is written, and
        /// CheckServerAddress fills in a port of 0.
        /// </summary>
        private c_R1 connectionInfo;
        private c_VKE channel;
        private MailClientState state;
        private MailClientTransferState transferState;
        /// <summary>
        /// Set by BeginOperation and cleared by EndOperation or ResetState; while true, any second
        /// call to BeginOperation throws with status NotFinished.
        /// </summary>
        private Boolean operationPending;
        /// <summary>
        /// While set, ResetTimeout stops refreshing lastActivityTime, so CheckTimeout can measure
        /// how long the abort has been waiting.
        /// </summary>
        private Boolean abortRequested;
        /// <summary>
        /// Environment.TickCount value in milliseconds recorded at the last read or write;
        /// CheckTimeout subtracts it from the current tick count.
        /// </summary>
        private Int32 lastActivityTime;
        /// <summary>
        /// Chooses which exception CheckTimeout throws once an abort has waited longer than c_JPE:
        /// a timeout when set, a cancellation otherwise.
        /// </summary>
        private Boolean abortTimeoutActive;
        private Boolean connected;
        private Boolean authenticated;
        private String loggedInUser;
        private ImapAuthenticationMethod[] serverAuthenticationMethods;
        private ImapAuthenticationMethod[] allowedAuthenticationMethods;
        private ImapFeatures serverFeatures;
        private Boolean folderSelected;
        private Folder currentFolder;
        /// <summary>
        /// Filled by ProcessResponse with ImapUpdateEventArgs, in the same order as the response
        /// lines that caused them; ResetState replaces it with an empty queue.
        /// </summary>
        private Queue pendingUpdates;
        /// <summary>
        /// Next number for NextTag; reset to 1 by ResetState and incremented once per command sent.
        /// </summary>
        private Int32 tagCounter;
        private String greeting;
        private String serverIdentity;
        /// <summary>
        /// Passed to each FLAGS or PERMANENTFLAGS line through c_BME before its parameters are
        /// parsed.
        /// </summary>
        private String flagsContext;
        private Boolean extendedStatus;
        private c_M1D extension;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Forwards to XTrace with this instance as the source and the category written as text.
        /// </summary>
        internal void WriteTrace(TraceEventType eventType, c_LCA category, String message)
        {
            XTrace.WriteLine(this, eventType, category.ToString(), message);
        }

        /// <summary>
        /// Overload that also passes a byte range, so raw data can be traced next to the message.
        /// </summary>
        internal void WriteTrace(TraceEventType eventType, c_LCA category, String message, Byte[] data, Int32 offset, Int32 count)
        {
            XTrace.WriteLine(this, eventType, category.ToString(), message, data, offset, count);
        }

        /// <summary>
        /// Overload that passes a format string and its arguments on to XTrace.
        /// </summary>
        internal void WriteTrace(TraceEventType eventType, c_LCA category, String format, params Object[] args)
        {
            XTrace.WriteLine(this, eventType, category.ToString(), format, args);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Claims the instance for one operation. The check and the set happen under the same lock,
        /// so two threads cannot both see operationPending as false and go ahead. A disposed
        /// instance throws ObjectDisposedException, and an instance that is already busy throws
        /// ImapException with status NotFinished.
        /// </summary>
        private void BeginOperation()
        {
            Boolean lockTaken = false;

            try
            {
                // Monitor.Enter with a lockTaken flag lets the finally block release the lock only
                // when it was really taken.
                Monitor.Enter(this.c_BW, ref lockTaken);
                if (operationPending)
                {
                    WriteTrace(TraceEventType.Error, default(c_LCA), "Another operation is pending.");
                    throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
                }
                else
                {
                    // Checked only once no other operation holds the instance; while one does, the
                    // pending-operation error wins over the disposed one.
                    if (state == MailClientState.Disposed)
                    {
                        throw new ObjectDisposedException(ObjectName, "Object was disposed.");
                    }
                    operationPending = true;
                }
            }
            finally
            {

                if (lockTaken)
                {
                    Monitor.Exit(this.c_BW);
                }
            }
        }

        /// <summary>
        /// Releases the claim made by BeginOperation and clears any abort request, so the next
        /// operation starts with a fresh abort state. c_RKE runs before the lock is taken.
        /// </summary>
        private void EndOperation()
        {
            c_RKE();
            Boolean lockTaken = false;

            try
            {
                Monitor.Enter(this.c_BW, ref lockTaken);
                // Throws only when nothing is pending and the state is not Ready; when the state
                // is Ready, flags that are already clear are simply cleared again.
                if (!operationPending && state != MailClientState.Ready)
                {
                    WriteTrace(TraceEventType.Error, default(c_LCA), "Pop3 object is not locked.");
                    throw new InvalidOperationException("Pop3 object is not locked.");
                }
                else
                {
                    operationPending = false;
                    abortRequested = false;
                }
            }
            finally
            {

                if (lockTaken)
                {
                    Monitor.Exit(this.c_BW);
                }
            }
        }

        /// <summary>
        /// Changes the transfer state under the lock and then calls c_SKE with zero progress and
        /// the total byte count. Calling it with the current state does nothing, so the None to
        /// None call in CloseConnection has no effect.
        /// </summary>
        private void SetTransferState(MailMessage message, Stream stream, MailClientTransferState newState, Int32 totalBytes)
        {
            if (transferState == newState)
            {
                return;
            }

            Boolean lockTaken = false;

            try
            {
                Monitor.Enter(this.c_BW, ref lockTaken);
                transferState = newState;
            }
            finally
            {

                if (lockTaken)
                {
                    Monitor.Exit(this.c_BW);
                }
            }

            // Called outside the lock, so c_SKE runs without c_BW held.
            c_SKE(message, stream, 0, 0, totalBytes);
        }

        /// <summary>
        /// Keeps the state transitions legal and calls c_TKE with the old and new state after each
        /// real change. Setting the current state again is a no-op with no c_TKE call, which is why
        /// ReadLine and WriteLine can call this on every line. From Disconnected only Connecting or
        /// Disposed may follow. Once Disposed, every change throws. From any other state every
        /// target is allowed except Connecting, so connecting twice fails.
        /// </summary>
        private void SetState(MailClientState newState)
        {
            if (state == newState)
                return;

            MailClientState oldState = state;

            switch (oldState)
            {
                case MailClientState.Disconnected:
                    if (newState != MailClientState.Connecting && newState != MailClientState.Disposed)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    else
                    {
                        state = newState;
                        c_TKE(oldState, newState);
                    }

                    return;

                case MailClientState.Disposed:
                    throw new ObjectDisposedException(ObjectName);

                default:

                    if (newState == MailClientState.Connecting)
                    {
                        throw new InvalidOperationException("Already connected to the server.");
                    }

                    state = newState;
                    c_TKE(oldState, newState);
                    break;
            }
        }

        /// <summary>
        /// Checks only the connected flag, not the state value.
        /// </summary>
        private void EnsureConnected()
        {
            if (!connected)
            {
                throw new InvalidOperationException("Not connected to the server.");
            }
        }

        /// <summary>
        /// Connection is checked first, so a disconnected client gets InvalidOperationException
        /// rather than the login-required ImapException.
        /// </summary>
        private void EnsureAuthenticated()
        {
            EnsureConnected();

            if (!authenticated)
            {
                throw new ImapException("The operation cannot be performed before a successful login.", MailClientExceptionStatus.LoginRequired);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The state is switched to Disposed inside the lock, so a later BeginOperation or
            // SetState on this instance throws ObjectDisposedException. c_TKE is called only on
            // the disposing path.
            MailClientState oldState;

            lock (this.c_BW)
            {
                if (state != MailClientState.Disposed)
                {
                    oldState = state;
                    state = MailClientState.Disposed;

                    if (disposing)
                    {
                        c_TKE(oldState, MailClientState.Disposed);
                    }
                }
            }

            // Free managed resources.
            if (disposing)
            {
                // CloseConnection closes the channel, but because the state is already Disposed it
                // skips SetState(Disconnected) and ResetState.
                CloseConnection();
            }
            else
            {
                // On the finalizer path the channel is not closed; the fields are only cleared by
                // ResetState.
                ResetState();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Works on a local copy of channel, so a channel cleared at the same moment cannot cause a
        /// null dereference between the check and the c_WKE call.
        /// </summary>
        private void CloseConnection()
        {
            c_VKE currentChannel = channel;

            if (currentChannel != null) currentChannel.c_WKE();

            connected = false;
            SetTransferState(null, null, MailClientTransferState.None, 0);

            if (state != MailClientState.Disposed)
            {
                // SetState is skipped on an already Disconnected client, because setting the same
                // state returns early.
                SetState(MailClientState.Disconnected);
                ResetState();
            }
        }
        /// <summary>
        /// Reset all variables to default
        /// </summary>
        private void ResetState()
        {
            // Returns every connection and session field to its starting value. The whole reset
            // happens under the lock, so a thread that takes c_BW sees either the old session or a
            // fully cleared one.
            lock (this.c_BW)
            {
                channel = null;
                asyncOperation = null;
                operationPending = false;
                abortRequested = false;
                abortTimeoutActive = false;
                lastActivityTime = 0;
                connected = false;
                authenticated = false;
                loggedInUser = null;
                serverAuthenticationMethods = new ImapAuthenticationMethod[0];
                // Both fields point to the same empty array instance after a reset.
                allowedAuthenticationMethods = serverAuthenticationMethods;
                serverFeatures = ImapFeatures.None;
                folderSelected = false;
                currentFolder = null;
                pendingUpdates = new Queue();
                // Restarts tag numbering, so the first command on a new connection is tagged
                // R00001.
                tagCounter = 1;
                greeting = null;
                serverIdentity = null;
                userName = null;
                portNumber = 0;

                hostName = null;
                flagsContext = null;
                extendedStatus = false;
            }
        }

        /// <summary>
        /// Refreshes the activity time on each read or write. Once an abort is requested the time
        /// is frozen, so the abort limit is measured from the last activity before the request.
        /// </summary>
        private void ResetTimeout()
        {
            if (!abortRequested)
                lastActivityTime = Environment.TickCount;
        }

        /// <summary>
        /// Measures time since the last activity against two limits, and a limit of 0 or less turns
        /// its check off. For example, with c_HAA at 30000, last activity at tick 1000 and the
        /// current tick at 32000, elapsed is 31000 and a Timeout exception is thrown. The abort
        /// check applies only while abortRequested is set, and elapsed is compared with c_JPE.
        /// </summary>
        internal void CheckTimeout()
        {
            Int32 elapsed;

            lock (this.c_BW)
            {
                // Subtracting Int32 tick values keeps elapsed correct across a TickCount wrap, as
                // long as less than about 24.8 days pass.
                elapsed = Environment.TickCount - lastActivityTime;

                if (c_HAA > 0 && elapsed > c_HAA)
                {
                    throw new ImapException("Timeout exceeded.", MailClientExceptionStatus.Timeout);
                }

                if (abortRequested && c_JPE > 0 && elapsed > c_JPE)
                {
                    if (abortTimeoutActive)
                    {
                        throw new ImapException("Abort timeout exceeded.", MailClientExceptionStatus.Timeout);
                    }
                    else
                    {
                        throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for an asynchronous channel call in 50 millisecond steps and runs CheckTimeout
        /// after each step. A timeout or abort therefore leaves the wait as an ImapException within
        /// about 50 ms, and no separate timer is needed.
        /// </summary>
        internal void WaitForAsyncResult(IAsyncResult asyncResult)
        {
            while (!asyncResult.AsyncWaitHandle.WaitOne(50, true))
            {
                CheckTimeout();
            }
        }

        /// <summary>
        /// Traces the failure, then returns so the caller's throw rethrows the original exception.
        /// The one exception is an instance disposed during the operation: there a failure that is
        /// not ObjectDisposedException is wrapped in an OperationFailure ImapException.
        /// </summary>
        private void HandleError(Exception exception)
        {
            WriteTrace(TraceEventType.Error, default(c_LCA), exception.ToString());

            if (state == MailClientState.Disposed && !(exception is ObjectDisposedException))
            {
                throw new ImapException("The object was disposed while an operation was in progress.", exception, MailClientExceptionStatus.OperationFailure);
            }
        }

        private void ProcessResponse(String command, ImapResponse response)
        {
            ProcessResponse(command, response, true);
        }

        /// <summary>
        /// Turns each line of a response into folder changes and queued update events, then checks
        /// the response as a whole. The command names the request being answered; null means
        /// unsolicited data read before a new command was sent. With throwOnError false, NO and BAD
        /// results are queued but do not throw.
        /// </summary>
        private void ProcessResponse(String command, ImapResponse response, Boolean throwOnError)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            ImapResponseLine[] lines = response.c_AME();

            for (Int32 index = 0; index < lines.Length; index++)
            {
                ImapResponseLine line = lines[index];

                String code = line.Code;

                // An OK line carrying one of these four optional codes is handled like a bare
                // untagged line of that code. For example, an OK with optional code UIDNEXT
                // reaches the UIDNEXT case of the next switch instead of the Success case.
                switch (code)
                {
                    case "OK":

                        String optionalCode = line.OptionalCode;
                        if (optionalCode != null)
                        {
                            switch (optionalCode)
                            {
                                case "PERMANENTFLAGS":
                                case "UNSEEN":
                                case "UIDVALIDITY":
                                case "UIDNEXT":

                                    code = line.OptionalCode;
                                    break;
                            }
                        }
                        break;
                }

                switch (code)
                {
                    case "FLAGS":
                    case "PERMANENTFLAGS":

                        // Flags are applied only while a folder is current; without one the line
                        // is skipped and nothing is queued.
                        if (currentFolder != null)
                        {
                            line.c_BME(flagsContext);
                            String parameters = line.Parameters;
                            c_CME list = c_CME.c_DOA(parameters, response, encoding);

                            // Only a result where c_OZA is 1 whose first element is itself a c_CME
                            // is used; other shapes are ignored without error.
                            if (list.c_OZA == 1)
                            {
                                list = list.c_DME(0) as c_CME;

                                if (list != null)
                                {
                                    // The Recent flag is always removed before the flags are
                                    // stored on the folder.
                                    ImapMessageFlags flags = c_EME.c_FME(list) & ~ImapMessageFlags.Recent;
                                    currentFolder.c_GME(code, flags);
                                }
                            }
                        }

                        continue;

                    case "EXISTS":

                        // The final constructor argument is true only when the count comes from
                        // opening a folder with SELECT or EXAMINE.
                        if (command == "SELECT" || command == "EXAMINE")
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessagesNumberChanged, response, index, true));
                        }
                        else
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessagesNumberChanged, response, index, false));
                        }

                        if (currentFolder != null)
                        {
                            currentFolder.c_HME(code, line.Parameters, command);
                        }

                        continue;

                    case "RECENT":

                        if (command == "SELECT" || command == "EXAMINE")
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.RecentMessagesNumberChanged, response, index, true));
                        }
                        else
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.RecentMessagesNumberChanged, response, index, false));
                        }

                        if (currentFolder != null)
                        {
                            currentFolder.c_HME(code, line.Parameters, command);
                        }

                        continue;

                    case "UNSEEN":
                    case "UIDVALIDITY":
                    case "UIDNEXT":

                        if (currentFolder != null)
                        {
                            String value = line.Parameters;
                            currentFolder.c_HME(code, value, command);
                        }

                        continue;

                    case "EXPUNGE":

                        // EXPUNGE is rejected during FETCH, STORE and SEARCH and in unsolicited
                        // data read before a command. Other commands queue a MessageRemoved
                        // update, marked true only when the command itself was EXPUNGE.
                        if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null)
                        {
                            throw new ImapException("Unexpected IMAP EXPUNGE response.", MailClientExceptionStatus.InvalidResponse);
                        }

                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessageRemoved, response, index, command == "EXPUNGE"));

                        if (currentFolder != null)
                        {
                            currentFolder.c_HME(code, line.Parameters, command);
                        }

                        continue;

                    case "FETCH":

                        // FETCH data that arrives during another command is queued as a
                        // MessageInfo update; during FETCH or UID FETCH it stays in the response
                        // for the caller.
                        if (command != "FETCH" && command != "UID FETCH")
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessageInfo, response, index, false));
                        }

                        continue;

                    case "BYE":

                        // A BYE is queued, marked true only when it answers LOGOUT; the connection
                        // is not closed here.
                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.ClosingConnection, response, index, command == "LOGOUT"));
                        continue;

                    case "ALERT":

                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Alert, response, index, false));
                        continue;

                    case "NO":

                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Failure, response, index, false));
                        continue;

                    case "BAD":

                        pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.ProtocolError, response, index, false));
                        continue;

                    case "OK":

                        // A Success update is queued for any OK that is not the last line, and for
                        // a final OK only when the response type is c_T2 or c_KME.
                        if (index < lines.Length - 1 || response.c_TQD == c_JME.c_T2 ||
                            response.c_TQD == c_JME.c_KME)
                        {
                            pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Success, response, index, false));
                        }
                        continue;
                }
            }

            // Each line has already been handled, so the checks below concern only the overall
            // result.
            switch (response.Code)
            {
                case ImapResponseCode.Ok:

                    // A final OK is accepted only for the default response type.
                    if (response.c_TQD != default(c_JME))
                    {
                        throw new ImapException("Server response ended prematurely.", MailClientExceptionStatus.InvalidResponse);
                    }
                    break;

                case ImapResponseCode.ContinuationRequest:

                    // A continuation request is accepted only while a c_MME response, such as the
                    // one a synchronizing literal waits for, is expected.
                    if (response.c_TQD != c_JME.c_MME)
                    {
                        throw new ImapException("Unexpected continuation request received from the server.", MailClientExceptionStatus.InvalidResponse);
                    }
                    break;

                case ImapResponseCode.No:
                case ImapResponseCode.Bad:

                    if (throwOnError)
                    {
                        throw new ImapException(response);
                    }
                    break;

                case ImapResponseCode.Unsolicited:

                    break;

                default:
                    // Any other code ends the operation with a ProtocolError that names the code.
                    throw new ImapException(String.Format(
                        CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.c_UPE),
                        MailClientExceptionStatus.ProtocolError);
            }
        }

        /// <summary>
        /// Runs one authenticated command as a full operation. BeginOperation is called before the
        /// try block, so a failed claim does not reach EndOperation and cannot clear the flag owned
        /// by another operation. Any failure goes through HandleError and is rethrown, and
        /// EndOperation always runs.
        /// </summary>
        private ImapResponse ExecuteCommand(String command, Object[] args)
        {
            BeginOperation();

            try
            {
                EnsureAuthenticated();
                return SendCommand(command, args);
            }
            catch (Exception exception)
            {
                HandleError(exception);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Sends a command and waits for the reply ending with its tag. NO and BAD throw, because
        /// the overload without the flag passes true.
        /// </summary>
        private ImapResponse SendCommand(String command, params Object[] args)
        {
            String tag = WriteCommand(null, command, args);
            ImapResponse response = ReadResponse(command, c_JME.c_XHA, tag, false);
            ProcessResponse(command, response);
            return response;
        }

        /// <summary>
        /// Same exchange, but the caller decides through throwOnError whether NO and BAD throw.
        /// </summary>
        private ImapResponse SendCommand(Boolean throwOnError, String command, params Object[] args)
        {
            String tag = WriteCommand(null, command, args);

            ImapResponse response = ReadResponse(command, c_JME.c_XHA, tag, false);
            ProcessResponse(command, response, throwOnError);
            return response;
        }

        private String WriteCommand(MailMessage message, String command, params Object[] args)
        {
            return WriteCommandCore(message, command, null, args);
        }

        /// <summary>
        /// Builds and sends one tagged command line from the arguments and returns the tag, so that
        /// ReadResponse can find the matching reply. Any unsolicited data is read and processed
        /// first, so it is not taken as part of this command's reply. Strings are sent quoted when
        /// possible, and long strings, streams and byte arrays are sent as literals. logText, when
        /// not null, is traced in place of the line.
        /// </summary>
        private String WriteCommandCore(MailMessage message, String command, String logText, params Object[] args)
        {
            // Only a Ready client may start a command; Sending or Reading means an earlier
            // exchange has not finished.
            switch (state)
            {
                case MailClientState.Ready:
                    break;

                case MailClientState.Disposed:
                    throw new ObjectDisposedException(ObjectName);

                default:
                    throw new InvalidOperationException("Cannot send another command to the server because the previous one has not completed.");
            }

            // With c_T2 no tag is expected, so this returns null when channel.c_V1(1) is false and
            // otherwise collects pending untagged lines.
            ImapResponse response = ReadResponse(command, c_JME.c_T2, null, false);

            if (response != null)
            {
                ProcessResponse(null, response);
            }

            StringBuilder line = new StringBuilder();
            String tag = NextTag();
            // For example, with tagCounter at 1 and command "SELECT" the line starts as "R00001
            // SELECT".
            line.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", tag, command);

            Boolean afterParenthesis = false;

            // Each argument adds a leading space, except the one straight after an opening
            // parenthesis. The closing marker removes the space it was just given. For example,
            // the arguments c_AQE, "a", "b", c_BQE produce " (" then the two quoted strings
            // separated by a space, then ")" in place of the last space.
            for (Int32 index = 0; index < args.Length; index++)
            {
                if (!afterParenthesis)
                {
                    line.Append(' ');
                }
                else
                {
                    afterParenthesis = false;
                }

                Object argument = args[index];

                if (argument is c_UME)
                {
                    if (argument == c_UME.c_AQE)
                    {
                        line.Append('(');
                        afterParenthesis = true;
                        continue;
                    }
                    else if (argument == c_UME.c_BQE)
                    {
                        line.Remove(line.Length - 1, 1);
                        line.Append(')');
                        continue;
                    }
                }

                String text = argument as String;
                Stream literal = null;

                Boolean reportProgress = true;

                if (text != null)
                {
                    reportProgress = false;
                    String quoted = null;
                    // Strings over 1024 characters, or ones c_EME.c_VME returns null for, go as
                    // literals encoded with encoding. String literals never report upload
                    // progress.
                    if (text.Length > 1024 || (quoted = c_EME.c_VME(text)) == null)
                    {
                        literal = new MemoryStream(encoding.GetBytes(text), false);
                        text = null;
                    }
                    else
                    {
                        text = quoted;
                    }
                }
                else
                {
                    reportProgress = true;
                    literal = argument as Stream;

                    if (literal == null)
                    {
                        Byte[] bytes = argument as Byte[];

                        if (bytes != null)
                        {
                            literal = new MemoryStream(bytes, false);
                        }
                    }

                    // Any other argument is written with ToString, and an empty result becomes ""
                    // so that an empty value is still a visible token.
                    if (literal == null)
                    {
                        text = argument.ToString();

                        if (text.Length == 0)
                        {
                            text = "\"\"";
                        }
                    }
                }

                if (literal == null)
                {
                    line.Append(text);
                }
                else
                {
                    Int64 length = literal.Length;

                    // The length must fit Int32, because WriteLiteral and the literal header take
                    // an Int32 count.
                    if (length > Int32.MaxValue)
                    {
                        throw new ImapException("Stream is too long.", MailClientExceptionStatus.OperationFailure);
                    }

                    line.Append('{');
                    line.Append(length);

                    // Without LiteralPlus in both serverFeatures and c_FQE, the literal is
                    // synchronizing: "{n}" is sent and the server's continuation is read before
                    // any bytes. With it, "{n+}" is sent and the bytes follow at once. For
                    // example, a 2000-character string becomes "{2000}" followed by 2000 bytes
                    // when encoding is one byte per character.
                    if ((serverFeatures & c_FQE & ImapFeatures.LiteralPlus) == 0)
                    {
                        line.Append("}");
                        WriteLine(line.ToString());
                        line.Length = 0;

                        response = ReadResponse(command, c_JME.c_MME, tag, false);
                        ProcessResponse(null, response);

                        // ReadResponse has moved the state to Sending on the continuation, and the
                        // state is set again before the literal is written.
                        SetState(MailClientState.Sending);
                    }
                    else
                    {
                        line.Append("+}");
                        WriteLine(line.ToString());
                        line.Length = 0;
                    }

                    // After a literal, the rest of the line is traced as it is sent instead of as
                    // the caller's logText.
                    logText = null;
                    WriteLiteral(message, literal, (Int32)length, reportProgress);
                }
            }

            // Sends the text collected after the last literal, or the whole line when there were
            // no literals, and ends the command.
            WriteLine(line.ToString(), logText);

            return tag;
        }

        /// <summary>
        /// Copies exactly length bytes from the stream to the channel in blocks of at most 4096.
        /// For example, 10000 bytes go as 4096, 4096 and 1808. A stream that ends early throws
        /// InvalidOperationException. When progress is reported, the transfer state is Uploading
        /// during the copy and is always returned to None, even on failure.
        /// </summary>
        private void WriteLiteral(MailMessage message, Stream stream, Int32 length, Boolean reportProgress)
        {
            if (reportProgress)
            {
                SetTransferState(message, stream, MailClientTransferState.Uploading, length);
            }

            try
            {
                Int32 sent = 0;
                Byte[] buffer = new Byte[4096];

                while (sent < length)
                {
                    // Refreshed on every block, so a long upload does not trip CheckTimeout while
                    // data is still moving.
                    ResetTimeout();
                    Int32 read = stream.Read(buffer, 0, Math.Min(4096, length - sent));

                    if (read == 0)
                    {
                        throw new InvalidOperationException("Not enough data in a stream.");
                    }

                    channel.c_YME(buffer, 0, read);
                    sent += read;

                    if (reportProgress)
                    {
                        c_SKE(message, stream, sent, read, length);
                    }
                }
            }
            finally
            {
                if (reportProgress)
                {
                    SetTransferState(message, stream, MailClientTransferState.None, 0);
                }
            }

            c_ZME(length);
        }

        /// <summary>
        /// Collects server lines until the reply is complete. A line starting with the tag ends a
        /// tagged reply and sets the state to Ready. A "+" line ends it as a continuation and sets
        /// Sending, unless keepState is true. "* " lines are gathered as untagged data. In c_T2
        /// mode it stops when channel.c_V1(1) is false and returns the gathered lines with no
        /// status line. Any other line is an InvalidResponse error.
        /// </summary>
        private ImapResponse ReadResponse(String command, c_JME responseType, String tag, Boolean keepState)
        {
            // Only this mode may start from any state; every other mode requires that a command
            // has already been sent and the state is Reading.
            if (responseType == c_JME.c_T2)
            {
                if (!channel.c_V1(1))
                    return null;

                SetState(MailClientState.Reading);
            }
            else
            {
                switch (state)
                {
                    case MailClientState.Reading:
                        break;

                    case MailClientState.Disposed:
                        throw new ObjectDisposedException(ObjectName);

                    default:
                        throw new InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
                }
            }

            ArrayList lines = new ArrayList();
            ArrayList literals = new ArrayList();
            ImapListProcessingType listType = ImapListProcessingType.MessageList;
            Boolean reportList = false;

            // Only FETCH, UID FETCH, LIST and LSUB raise OnListProcessing, once per untagged line,
            // with a running count starting at 1.
            switch (command)
            {
                case "FETCH":
                case "UID FETCH":

                    listType = ImapListProcessingType.MessageList;
                    reportList = true;
                    break;

                case "LSUB":
                case "LIST":

                    listType = ImapListProcessingType.FolderList;
                    reportList = true;
                    break;
            }

            Int32 count = 0;
            String line;

            do
            {
                line = ReadResponseLine(command, literals);

                if (tag != null && line.StartsWith(tag))
                {
                    if (responseType == c_JME.c_KME)
                    {
                        responseType = c_JME.c_XHA;
                    }

                    SetState(MailClientState.Ready);

                    // The tag must be followed by a space; for example "R00001 OK done" leaves "OK
                    // done", while "R00001" alone throws.
                    if (line.Length <= tag.Length || line[tag.Length] != ' ')
                    {
                        throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
                    }

                    line = line.Substring(tag.Length + 1);

                    ImapResponse response = new ImapResponse(lines, line, responseType, literals);
                    return response;
                }

                if (line.StartsWith("+ ") || line == "+")
                {
                    // A c_KME reply becomes c_MME when it ends with a continuation, and c_XHA when
                    // it ends with a tagged line.
                    if (responseType == c_JME.c_KME)
                    {
                        responseType = c_JME.c_MME;
                    }

                    if (!keepState)
                    {
                        SetState(MailClientState.Sending);
                    }

                    return new ImapResponse(lines, line, responseType, literals);
                }
                else if (line.StartsWith("* "))
                {
                    if (line.Length < 3)
                    {
                        throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
                    }

                    lines.Add(line);

                    if (reportList)
                    {
                        OnListProcessing(this, new ImapListProcessingEventArgs(asyncOperation, command, line, listType, ++count));
                    }
                }
                else
                {
                    throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
                }
            }
            while (responseType != c_JME.c_T2 || channel.c_V1(1));

            return new ImapResponse(lines, null, responseType, literals);
        }

        /// <summary>
        /// Reads one logical response line, joining text lines that end in a literal announcement
        /// "{n}". Each literal's bytes are read and added to literals, and the announcement is
        /// replaced by the literal's index. For example, "* 1 FETCH (BODY[] {342}" reads 342 bytes,
        /// stores them at index 0 and becomes "* 1 FETCH (BODY[] {0}", and the next text line is
        /// appended.
        /// </summary>
        private String ReadResponseLine(String command, ArrayList literals)
        {
            String line = ReadLine();

            if (line.Length < 1)
            {
                throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
            }

            if (!line.EndsWith("}"))
            {
                return line;
            }

            StringBuilder result = new StringBuilder();

            do
            {
                // Search for the opening brace starts before the final closing brace, so the
                // closing brace itself is never matched.
                Int32 start = line.LastIndexOf('{', line.Length - 2);

                if (start < 0)
                {
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                }

                Int32 end = line.IndexOf('}', start + 1);

                if (end != line.Length - 1)
                {
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                }

                Int32 length;

                try
                {
                    // A length that does not parse, or overflows, is treated as 0, so an empty
                    // literal is stored and reading continues.
                    length = Int32.Parse(line.Substring(start + 1, line.Length - start - 2), CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    length = 0;
                }
                catch (FormatException)
                {
                    length = 0;
                }

                if (length < 0)
                {
                    throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
                }

                Byte[] data;

                if (length > 0)
                {
                    Boolean reportProgress = false;

                    switch (command)
                    {
                        case "FETCH":
                        case "UID FETCH":

                            // Progress is reported only for FETCH literals over 128 bytes, so
                            // short values such as flags do not change the transfer state.
                            if (length > 128)
                            {
                                reportProgress = true;
                            }
                            break;
                    }

                    Int32 received = 0;

                    if (reportProgress)
                    {
                        SetTransferState(null, null, MailClientTransferState.Downloading, length);
                    }

                    try
                    {
                        // The buffer starts at no more than 64 KB and doubles when full, capped at
                        // the literal length. For example, 200000 bytes grow the buffer from 65536
                        // to 131072 to 200000.
                        data = new Byte[Math.Min(length, 65536)];

                        while (received < length)
                        {
                            ResetTimeout();

                            if (received == data.Length)
                            {
                                Array.Resize(ref data, (Int32)Math.Min((Int64)length, (Int64)data.Length * 2));
                            }

                            // Each read asks for at most 64 KB and never more than the free room,
                            // so received cannot pass data.Length.
                            Int32 read = channel.c_QSD(data, received, Math.Min(65536, data.Length - received));
                            received += read;

                            if (reportProgress)
                            {
                                c_SKE(null, null, received, read, length);
                            }
                        }
                    }
                    finally
                    {
                        if (reportProgress)
                        {
                            SetTransferState(null, null, MailClientTransferState.None, 0);
                        }
                    }

                    c_CLE(length);
                }
                else
                {
                    data = new Byte[0];
                }

                // Literal indexes follow the count before Add, so the first literal of a response
                // is {0}, the next {1}, and so on.
                line = line.Substring(0, start) + "{" + literals.Count + "}";
                result.Append(line);

                literals.Add(data);

                line = ReadLine();
            }
            while (line.EndsWith("}"));

            result.Append(line);
            return result.ToString();
        }

        private void WriteLine(String line)
        {
            WriteLine(line, null);
        }

        /// <summary>
        /// Writes one CRLF-ended line using encoding and moves the state Sending, then Reading.
        /// When logText is null the line itself is traced, when empty nothing is traced, and
        /// otherwise logText is traced. A connection-closed ImapException or any SocketException
        /// closes the connection first; socket errors are rethrown as ImapException with status
        /// SocketError.
        /// </summary>
        private void WriteLine(String line, String logText)
        {
            try
            {
                SetState(MailClientState.Sending);
                ResetTimeout();
                Byte[] bytes = encoding.GetBytes(line + "\r\n");
                channel.c_YME(bytes, 0, bytes.Length);

                if (logText != null)
                {
                    if (logText.Length > 0)
                        c_ZME(logText);
                }
                else
                {
                    c_ZME(line);
                }

                SetState(MailClientState.Reading);
            }
            catch (ImapException exception)
            {
                if (exception.Status == MailClientExceptionStatus.ConnectionClosed)
                {
                    CloseConnection();
                }

                throw;
            }
            catch (SocketException exception)
            {
                CloseConnection();
                throw new ImapException(exception.Message, exception, MailClientExceptionStatus.SocketError);
            }
        }

        /// <summary>
        /// Reads one text line from the channel in the Reading state and traces it. Failures are
        /// handled as in WriteLine, so a dropped connection always leaves the client Disconnected
        /// and reset.
        /// </summary>
        private String ReadLine()
        {
            try
            {
                SetState(MailClientState.Reading);
                ResetTimeout();
                Int32 length;

                String line = channel.c_DLE(out length);
                c_CLE(line);

                return line;
            }
            catch (ImapException exception)
            {
                if (exception.Status == MailClientExceptionStatus.ConnectionClosed)
                {
                    CloseConnection();
                }

                throw;
            }
            catch (SocketException exception)
            {
                CloseConnection();
                throw new ImapException(exception.Message, exception, MailClientExceptionStatus.SocketError);
            }
        }

        /// <summary>
        /// The counter is written as five uppercase hex digits, so 1 gives "R00001" and 26 gives
        /// "R0001A"; values above FFFFF simply get longer.
        /// </summary>
        private String NextTag()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}{1:X5}", TagPrefix, tagCounter++);
        }

        // Checks the server name and port are valid
        private void CheckServerAddress(ref String serverName, ref Int32 serverPort, SecurityMode securityMode)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }

            // The name is trimmed in place through ref, so the caller keeps the trimmed value.
            serverName = serverName.Trim();

            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", "serverName");
            }

            // A port of 0 selects a default through the ref parameter: 993 for Implicit security,
            // 143 for every other mode. The default is filled in before the range check, so 0
            // never reaches it.
            if (serverPort == 0)
            {
                if (securityMode != SecurityMode.Implicit)
                {
                    serverPort = DefaultPort;
                }
                else
                {
                    serverPort = DefaultImplicitSslPort;
                }
            }

            if (!c_GBA.c_FFA(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", "serverName");
            }

            // An explicit negative or too large port is rejected here, while 0 was replaced above.
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
            }
        }

        #endregion
    }
}
