/*
 * Implements the core of an IMAP client component: it runs one tagged command at a time over an
 * ImapChannel and turns the server's replies into folder updates and queued events. BeginOperation
 * and EndOperation guard a single pending operation under _lockObject, and ExecuteCommand wraps
 * the login check and SendCommandResponse between them. Sending a command first drains any waiting
 * untagged data. WriteCommandCore then writes the tagged line, sending each argument as an atom, a
 * quoted string or a literal. ReadResponse gathers lines until the matching tagged line or a '+'
 * continuation, and ReadResponseLine pulls embedded literal bytes into a side list.
 * ProcessResponse walks those lines, updating currentFolder and queuing ImapUpdateEventArgs, which
 * are raised when the operation ends.
 */
namespace ComponentPro.Net.Mail {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.IO;
	using System.Net.Sockets;
	using System.Net.Security;
	using System.Globalization;
	using System.Text;
	using System.Security.Cryptography.X509Certificates;
	using ComponentPro.Security;
	using ComponentPro.Net;
	using ComponentPro.Diagnostics;

	public partial class Imap : Component, IAsyncOperationOwner {
		#region Constant field(s)
		internal const string ComponentName = "Imap";
		private const string AtomSpecials = "(){%*\"\\]";
		/// <summary>
		/// NextTag puts this prefix before a five-digit hex counter, so tags look like "R00001".
		/// </summary>
		private const string TagPrefix = "R";
		const int FlagBit28 = 1 << 28;
		const int FlagBit29 = 1 << 29;
		#region Consts
		/// <include file='Imap.doc' path='Components/Imap/Field[@name="DefaultPort"]/*'/>
		public const int DefaultPort = 143;
		/// <include file='Imap.doc' path='Components/Imap/Field[@name="DefaultImplicitSslPort"]/*'/>
		public const int DefaultImplicitSslPort = 993;
		#endregion
		#endregion
		#region ComponentModel code

		/// <summary>
		/// Every update and list-processing event args built in this class receives this value;
		/// ResetState sets it to null.
		/// </summary>
		AsyncOperation asyncOperation;
		AsyncCompletedEventHandler asyncCompletedHandler1;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler1;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler2;
		AsyncCompletedEventHandler asyncCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<ImapResponse> responseCompletedHandler;
		AsyncCompletedEventHandler asyncCompletedHandler3;
		ExtendedAsyncCompletedEventHandler<bool> boolCompletedHandler1;
		AsyncCompletedEventHandler asyncCompletedHandler4;
		AsyncCompletedEventHandler asyncCompletedHandler5;
		AsyncCompletedEventHandler asyncCompletedHandler6;
		AsyncCompletedEventHandler asyncCompletedHandler7;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler1;
		ExtendedAsyncCompletedEventHandler<MailMessage> mailMessageCompletedHandler;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<object> objectCompletedHandler;
		ExtendedAsyncCompletedEventHandler<ImapMessage> imapMessageCompletedHandler;
		CommandResponseEventHandler commandResponseHandler;
		ImapListProcessingEventHandler listProcessingHandler;
		MailClientStateChangedEventHandler stateChangedHandler;
		EventHandler<ImapProgressEventArgs> progressHandler;
		ImapUpdateEventHandler updateHandler;
		ComponentPro.Security.CertificateReceivedEventHandler certificateReceivedHandler;
		ComponentPro.Security.CertificateRequiredEventHandler certificateRequiredHandler;
		ExtendedAsyncCompletedEventHandler<ImapMessageCollection> messageCollectionCompletedHandler;
		ExtendedAsyncCompletedEventHandler<bool> boolCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<FolderCollection> folderCollectionCompletedHandler;
		AsyncCompletedEventHandler asyncCompletedHandler8;
		AsyncCompletedEventHandler asyncCompletedHandler9;
		AsyncCompletedEventHandler asyncCompletedHandler10;
		AsyncCompletedEventHandler asyncCompletedHandler11;
		AsyncCompletedEventHandler asyncCompletedHandler12;
		ExtendedAsyncCompletedEventHandler<Folder> folderCompletedHandler;
		AsyncCompletedEventHandler asyncCompletedHandler13;
		AsyncCompletedEventHandler asyncCompletedHandler14;
		AsyncCompletedEventHandler asyncCompletedHandler15;
		ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> copyMessageCompletedHandler;
		AsyncCompletedEventHandler asyncCompletedHandler16;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler3;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler4;


		#endregion

		static int instanceCounter = 0;
		int instanceId;

		string userName;
		string serverName;
		int serverPort;
		Encoding encoding;
		ImapConfig config;
		IStreamSocketFactory connectionSettings;
		/// <summary>
		/// Every read and write goes through this channel; CloseConnection closes it and ResetState
		/// drops the reference.
		/// </summary>
		ImapChannel connection;
		/// <summary>
		/// Changed only through SetState, except in Dispose, which writes Disposed directly under
		/// the lock.
		/// </summary>
		MailClientState state;
		MailClientTransferState transferState;

		bool operationPending; // another operation is pending..
		bool aborted; // user canceled the operation
		/// <summary>
		/// Environment.TickCount at the last I/O step; CheckTimeout measures elapsed time from this
		/// value.
		/// </summary>
		int lastActivityTime;
		bool abortTimeoutStarted; // abort timeout has begun ticking

		bool connected = false;
		bool authenticated = false; // user has authenticated with the server
		string greeting = null; // IMAP greeting
		ImapAuthenticationMethod[] authenticationMethods = new ImapAuthenticationMethod[0];
		ImapAuthenticationMethod[] allowedAuthenticationMethods = new ImapAuthenticationMethod[0];
		/// <summary>
		/// Combined with _enabledFeatures in WriteCommandCore to decide whether literals may use
		/// the non-waiting "{n+}" form.
		/// </summary>
		ImapFeatures serverFeatures = 0; // features supported by the server
		bool featuresRetrieved = false; // features have been retrieved
		/// <summary>
		/// When null, ProcessResponse skips all folder-level updates such as FLAGS, EXISTS and
		/// UIDVALIDITY.
		/// </summary>
		Folder currentFolder = null; // current folder
		/// <summary>
		/// Filled by ProcessResponse and emptied by RaiseQueuedUpdates at the start of
		/// EndOperation, so events are raised after the command's I/O is done.
		/// </summary>
		System.Collections.Queue pendingUpdates = new System.Collections.Queue();
		/// <summary>
		/// Starts at 1 for each connection because ResetState sets it back.
		/// </summary>
		int nextTagNumber = 1;
		string serverId = null;
		string selectedFolderName;
		/// <summary>
		/// Passed to FixGimapParameters before FLAGS and PERMANENTFLAGS parameters are parsed.
		/// </summary>
		string flagsContext;

		bool idleActive = false;
		#region Debugging
		/// <summary>
		/// Each overload passes the category enum's name as the trace category string.
		/// </summary>
		internal void WriteTrace(TraceEventType eventType, MailTraceSource category, string message) {
			XTrace.Default.WriteLine(this, eventType, category.ToString(), message);
		}
		internal void WriteTrace(TraceEventType eventType, MailTraceSource category, string message, byte[] data, int offset, int count) {
			XTrace.Default.WriteLine(this, eventType, category.ToString(), message, data, offset, count);
		}
		internal void WriteTrace(TraceEventType eventType, MailTraceSource category, string format, params object[] args) {
			XTrace.Default.WriteLine(this, eventType, category.ToString(), format, args);
		}
		#endregion
		/// <summary>
		/// Checking and setting the flag inside one lock means only one of two racing callers gets
		/// through; the other gets a NotFinished ImapException. Each successful call must be paired
		/// with EndOperation, as ExecuteCommand does in its finally block.
		/// </summary>
		void BeginOperation() {

			lock (_lockObject)
			{
				if (operationPending) // another operation is being performed. - throw exception
				{
					WriteTrace(TraceEventType.Warning, MailTraceSource.A, "Another operation is pending.");
					throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
				}

				// A disposed client is rejected here before operationPending is set, so a failed
				// begin leaves no flag to clear.
				if (state == MailClientState.Disposed)
					throw new ObjectDisposedException(ComponentName, "Object was disposed.");
				operationPending = true;
			}
		}
		void EndOperation() {
			// Runs while operationPending is still true, so queued updates are raised before the
			// client accepts a new operation.
			RaiseQueuedUpdates();

			lock (_lockObject)
			{
				// The Disconnected exception covers an operation whose connection was closed
				// mid-way: CloseConnection and ResetState have already cleared operationPending,
				// and ending the operation must not throw then.
				if (!operationPending && state != MailClientState.Disconnected)
				{
					WriteTrace(TraceEventType.Warning, MailTraceSource.A, "Pop3 object is not locked.");
					throw new System.InvalidOperationException("Pop3 object is not locked.");
				}
				operationPending = false;
				aborted = false;
			}
		}

		/// <summary>
		/// Returns without raising progress when the state is unchanged, so each real transition
		/// raises exactly one zero-count progress event.
		/// </summary>
		void SetTransferState(MailMessage message, System.IO.Stream stream, MailClientTransferState newState, int total) {
			if (transferState == newState)
				return;

			lock (_lockObject)
				transferState = newState;
			RaiseProgress(message, stream, 0, 0, total);
		}

		/// <summary>
		/// From Disconnected the only allowed moves are to Connecting or Disposed; from Disposed
		/// every move throws; from any other state every move but Connecting is allowed. Each real
		/// change is reported, and setting the current state again does nothing.
		/// </summary>
		void SetState(MailClientState newState) {
			if (state == newState)
				return;

			MailClientState oldState = state;
			switch (oldState)
			{
				case MailClientState.Disconnected:
					if (newState == MailClientState.Connecting) {
						state = newState;
						ReportStateChange(oldState, newState);
						break;
					}
					if (newState == MailClientState.Disposed) {
						state = newState;
						ReportStateChange(oldState, newState);
						break;
					}
					throw new System.InvalidOperationException("Not connected to the server.");
				case MailClientState.Disposed:
					throw new ObjectDisposedException(ComponentName);
				default:
					if (newState == MailClientState.Connecting)
						throw new System.InvalidOperationException("Already connected to the server.");
					state = newState;
					ReportStateChange(oldState, newState);
					break;
			}
		}

		void CheckConnected() {
			if (!connected)
				throw new InvalidOperationException("Not connected to the server.");
		}

		/// <summary>
		/// The connection is checked first, so a disconnected client gets InvalidOperationException
		/// rather than LoginRequired.
		/// </summary>
		void CheckLoggedIn() {
			CheckConnected();
			if (!authenticated)
				throw new ImapException("The operation cannot be performed before a successful login.", MailClientExceptionStatus.LoginRequired);
		}

		#region Dispose (Protected)
		#region Implementation
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="Imap" /> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			MailClientState oldState;
			lock (_lockObject)
			{
				// The Disposed state is set once under the lock; the change is reported only on
				// the disposing path.
				if (state != MailClientState.Disposed)
				{
					oldState = state;
					state = MailClientState.Disposed;
					if (disposing) {
						ReportStateChange(oldState, MailClientState.Disposed);
					}
				}
			}
			// On the disposing path CloseConnection closes the channel, but because the state is
			// already Disposed it skips SetState and ResetState. The finalizer path only clears
			// fields through ResetState.
			if (disposing) {
				CloseConnection();
			} else {
				ResetState();
			}
			base.Dispose(disposing);
		}
		#endregion
		#endregion

		void CloseConnection() {
			// The channel is read into a local, so the null check and Close act on the same
			// instance.
			ImapChannel current = connection;
			if (current != null)
				current.Close();
			connected = false;

			SetTransferState(null, null, MailClientTransferState.None, 0);

			// SetState would throw ObjectDisposedException from the Disposed state, so the reset
			// runs only while not disposed.
			if (state != MailClientState.Disposed)
			{
				SetState(MailClientState.Disconnected);
				ResetState();
			}
		}

		/// <summary>
		/// Returns every per-connection field to its starting value under the lock, including
		/// server name, port and user name.
		/// </summary>
		void ResetState() {
			lock (_lockObject)
			{
				connection = null;
				asyncOperation = null;
				operationPending = false;
				aborted = false;
				abortTimeoutStarted = false;
				lastActivityTime = 0;
				connected = false;
				authenticated = false;
				greeting = null;
				authenticationMethods = new ImapAuthenticationMethod[0];
				// Both arrays now refer to the same empty array instance.
				allowedAuthenticationMethods = authenticationMethods;
				serverFeatures = 0;
				featuresRetrieved = false;
				currentFolder = null;
				pendingUpdates = new System.Collections.Queue();
				nextTagNumber = 1;
				serverId = null;
				selectedFolderName = null;
				serverName = null;
				serverPort = 0;
				userName = null;
				flagsContext = null;
				idleActive = false;
			}
		}

		/// <summary>
		/// Once aborted is set the timestamp stops advancing, so CheckTimeout's elapsed value keeps
		/// growing toward the abort limit.
		/// </summary>
		void UpdateActivity() {
			if (!aborted)
				lastActivityTime = Environment.TickCount;
		}

		internal void CheckTimeout() {
			int elapsed;

			lock (_lockObject)
			{
				// Example: with _timeoutMillisec 30000, lastActivityTime 1000 and TickCount 31500,
				// elapsed is 30500, which exceeds the limit and throws a Timeout error.
				elapsed = Environment.TickCount - lastActivityTime;
				if (_timeoutMillisec > 0 && elapsed > _timeoutMillisec)
					throw new ImapException("Timeout exceeded.", MailClientExceptionStatus.Timeout);
				// After an abort, both messages need elapsed above _abortTimeout.
				// abortTimeoutStarted decides whether the error is a Timeout or
				// OperationCancelled. A _abortTimeout of 0 never ends an aborted operation here.
				if (aborted && _abortTimeout > 0 && elapsed > _abortTimeout)
					if (abortTimeoutStarted)
						throw new ImapException("Abort timeout exceeded.", MailClientExceptionStatus.Timeout);
					else
						throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
			}
		}

		internal void WaitForResult(IAsyncResult result) {
			// Waits in 50 ms steps, checking timeout and abort between them; any exception from
			// CheckTimeout leaves the wait.
			while (!result.AsyncWaitHandle.WaitOne(50, true))
				CheckTimeout();
		}

		void HandleException(Exception exception) {
			WriteTrace(TraceEventType.Warning, MailTraceSource.A, exception.ToString());
			// When the client was disposed mid-operation, the error is wrapped as
			// OperationFailure. Otherwise this returns, and the caller rethrows the original
			// exception.
			if (state == MailClientState.Disposed && !(exception is ObjectDisposedException))
				throw new ImapException("The object was disposed while an operation was in progress.", exception, MailClientExceptionStatus.OperationFailure);
		}

		void ProcessResponse(string command, ImapResponse response) {
			// Uses throwOnError true, so a NO or BAD completion throws ImapException.
			ProcessResponse(command, response, true);
		}

		/// <summary>
		/// Walks every response line first, then checks the overall response code. Lines that reach
		/// the end of the switch through break are also passed to currentFolder.SetValue; lines
		/// that use continue are not.
		/// </summary>
		void ProcessResponse(string command, ImapResponse response, bool throwOnError) {
			if (response == null)
				throw new ArgumentNullException("response");
			ImapResponseLine[] lines = response.GetResponseLines();
			for (int i = 0; i < lines.Length; i++)
			{
				ImapResponseLine line = lines[i];
				string code = line.Code;
				// An OK line with a bracketed code is handled as that code, so "* OK [UIDNEXT
				// 4392]" takes the UIDNEXT path and updates the folder.
				if (code == "OK")
					switch (line.OptionalCode)
					{
						case "PERMANENTFLAGS":
						case "UNSEEN":
						case "UIDVALIDITY":
						case "UIDNEXT":
							code = line.OptionalCode;
							break;
					}
				switch (code)
				{
					case "EXPUNGE":
						// A null command means data drained before a command was sent; EXPUNGE
						// there or during FETCH, STORE or SEARCH is rejected. The last event
						// argument is true only when the command itself is EXPUNGE.
						if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null)
							throw new ImapException("Unexpected IMAP EXPUNGE response.", MailClientExceptionStatus.InvalidResponse);
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessageRemoved, response, i, command == "EXPUNGE"));
						break;
					case "FLAGS":
					case "PERMANENTFLAGS":
						// Only a single parenthesized flag list such as "(\Seen \Deleted)" is
						// accepted; any other shape is ignored. The Recent flag is removed before
						// the flags are stored on the folder.
						if (currentFolder == null) continue;
						line.FixGimapParameters(flagsContext);
						string parameters = line.Parameters;
						ImapList list = ImapList.Parse(parameters, response, encoding);
						if (list.Count != 1) continue;
						list = list.GetItem(0) as ImapList;
						if (list == null) continue;
						ImapMessageFlags flags = ImapUtil.ParseFlags(list) & ~ImapMessageFlags.Recent;
						currentFolder.SetFolderSupportedFlags(code, flags);
						continue;
					case "EXISTS":
						// The last argument marks whether the count arrived as part of SELECT or
						// EXAMINE rather than unprompted.
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessageCount, response, i, command == "SELECT" || command == "EXAMINE"));
						break;
					case "RECENT":
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.RecentMessages, response, i, command == "SELECT" || command == "EXAMINE"));
						break;
					// These codes raise no event but still go on to currentFolder.SetValue.
					case "UNSEEN":
					case "UIDVALIDITY":
					case "UIDNEXT":
						break;
					case "FETCH":
						// FETCH data inside a FETCH or UID FETCH reply is the command's own
						// result; elsewhere it is queued as a message-info update.
						if (command != "FETCH" && command != "UID FETCH")
							pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.MessageInfo, response, i, false));
						continue;
					case "BYE":
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.ClosingConnection, response, i, command == "LOGOUT"));
						continue;
					case "ALERT":
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Alert, response, i, false));
						continue;
					case "NO":
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Failure, response, i, false));
						continue;
					case "BAD":
						pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.ProtocolError, response, i, false));
						continue;
					case "OK":
						// An OK is queued as a success event unless it is the last line of a
						// response of another kind.
						if (i < lines.Length - 1 || response.Command == ImapResponseKind.Untagged || response.Command == ImapResponseKind.TaggedOrContinuation)
							pendingUpdates.Enqueue(new ImapUpdateEventArgs(asyncOperation, ImapUpdateEvent.Success, response, i, false));
						continue;
					default:
						continue;
				}
				if (currentFolder == null) continue;
				string folderParameters = line.Parameters;
				currentFolder.SetValue(code, folderParameters, command);
			}
			// Example: a tagged "OK" returns normally, but an "OK" status on an untagged read
			// throws "ended prematurely". NO and BAD throw only when throwOnError is true.
			switch (response.Code)
			{
				case ImapResponseCode.Ok:
					if (response.Command != ImapResponseKind.Tagged)
						throw new ImapException("Server response ended prematurely.", MailClientExceptionStatus.InvalidResponse);
					return;
				case ImapResponseCode.ContinuationRequest:
					if (response.Command != ImapResponseKind.Continuation)
						throw new ImapException("Unexpected continuation request received from the server.", MailClientExceptionStatus.InvalidResponse);
					return;
				case ImapResponseCode.No:
				case ImapResponseCode.Bad:
					if (throwOnError)
						throw new ImapException(response);
					return;
				case ImapResponseCode.Unsolicited:
					return;
				default:
					throw new ImapException(string.Format(	CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.StatusText), 
															MailClientExceptionStatus.ProtocolError);
			}
		}

		ImapResponse ExecuteCommand(string command, object[] args) {
			// BeginOperation sits outside the try block, so a rejected start does not run
			// EndOperation and clear another operation's pending flag.
			BeginOperation();
			try
			{
				CheckLoggedIn();
				return SendCommandResponse(command, args);
			}
			catch (Exception exception)
			{
				HandleException(exception);
				// A bare throw rethrows the original exception with its stack trace.
				throw;
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>
		/// Writes the command, reads until the tagged line carrying the same tag, then processes it
		/// and throws on NO or BAD.
		/// </summary>
		ImapResponse SendCommandResponse(string command, params object[] args) {
			string tag = WriteCommand(null, command, args);
			ImapResponse response = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
			ProcessResponse(command, response);
			return response;
		}

		ImapResponse SendCommandResponse(bool throwOnError, string command, params object[] args) {
			string tag = WriteCommand(null, command, args);
			ImapResponse response = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
			ProcessResponse(command, response, throwOnError);
			return response;
		}

		string WriteCommand(MailMessage message, string command, params object[] args) {
			return WriteCommandCore(message, command, null, args);
		}

		string WriteCommandCore(MailMessage message, string command, string logText, params object[] args) {
			// Commands may only start from Ready; Reading or Sending means an earlier command is
			// still unfinished.
			switch (state)
			{
				case MailClientState.Disposed:
					throw new ObjectDisposedException(ComponentName);
				case MailClientState.Ready:
					break;
				default: 
					throw new System.InvalidOperationException("Cannot send another command to the server because the previous one has not completed.");
			}
			// Untagged data that arrived between commands is read first if the channel has data
			// within a 1 ms poll, and is processed with a null command.
			ImapResponse response = ReadResponse(command, ImapResponseKind.Untagged, null, false);
			if (response != null)
				ProcessResponse(null, response);
			StringBuilder line = new StringBuilder();
			// Example: with nextTagNumber 1 and command "NOOP", the line begins "R00001 NOOP".
			string tag = NextTag();
			line.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", tag, command);
			// Set after an opening list marker so no space goes between '(' and the first item.
			bool skipSpace = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (!skipSpace)
					line.Append(' ');
				else
					skipSpace = false;
				object arg = args[i];
				// The two ImapListMarker markers bracket a parenthesized list: the opening one suppresses
				// the space before the next argument, and the closing one removes the trailing
				// space before adding ')'. For the args (marker, "A", "B", marker) the line ends
				// in "(A B)".
				if (arg is ImapListMarker)
				{
					if (arg == ImapListMarker.Open)
					{
						line.Append('(');
						skipSpace = true;
						continue;
					}
					else if (arg == ImapListMarker.Close)
					{
						line.Length--;
						line.Append(')');
						continue;
					}
				}
				string text = arg as string;
				Stream literal = null;
				bool reportProgress = false;
				if (text != null)
				{
					string quoted = null;
					// Strings longer than 1024 characters are always sent as literals; shorter
					// ones are quoted, unless ImapUtil.QuoteString returns null for them, in which case they
					// also go as a literal.
					if (text.Length > 1024)
					{
						literal = new MemoryStream(encoding.GetBytes(text), false);
						text = null;
					}
					else
					{
						quoted = ImapUtil.QuoteString(text);
						if (quoted == null)
						{
							literal = new MemoryStream(encoding.GetBytes(text), false);
							text = null;
						}
						else
							text = quoted;
					}
				}
				else
				{
					// Non-string arguments are sent as literals with upload progress when they are
					// Streams or byte arrays; anything else is sent as its ToString text, so an
					// integer 5 becomes "5".
					reportProgress = true;
					literal = arg as Stream;
					if (literal == null)
					{
						byte[] bytes = arg as byte[];
						if (bytes != null)
							literal = new MemoryStream(bytes, false);
					}
					if (literal == null)
					{
						text = arg.ToString();
						// An empty ToString result is sent as an empty quoted string, so the
						// argument still appears.
						if (text.Length == 0)
							text = "\"\"";
					}
				}
				if (literal == null)
				{
					line.Append(text);
				}
				else
				{
					long length = literal.Length;

					// WriteLiteral takes an int length, so longer streams are rejected before
					// anything is written.
					if (length > Int32.MaxValue)
						throw new ImapException("Stream is too long.", MailClientExceptionStatus.OperationFailure);
					line.Append('{');
					line.Append(length);
					// Without LITERAL+ (it must be in both serverFeatures and _enabledFeatures), the line
					// ending in "{n}" is flushed and a '+' continuation must arrive before the
					// literal bytes. With it, "{n+}" lets the bytes follow at once without
					// waiting.
					if ((serverFeatures & _enabledFeatures & ImapFeatures.LiteralPlus) == 0) {
						line.Append('}');
						WriteLine(line.ToString(), null);
						line.Length = 0;

						// The '+' continuation is read with the same tag, then the state moves to
						// Sending for the literal bytes.
						response = ReadResponse(command, ImapResponseKind.Continuation, tag, false);
						ProcessResponse(null, response);
						SetState(MailClientState.Sending);
					}
					else {
						line.Append("+}");
						WriteLine(line.ToString(), null);
						line.Length = 0;
					}
					// After a literal, the rest of the line is logged as written instead of
					// through the caller's log text.
					logText = null;
					WriteLiteral(message, literal, (int)length, reportProgress);
				}
			}
			// Ends the command with CRLF; after a literal this is the remaining text, possibly
			// empty.
			WriteLine(line.ToString(), logText);
			return tag;
		}

		/// <summary>
		/// Copies exactly length bytes from the stream's current position in 4096-byte chunks; for
		/// example, 10000 bytes go as 4096, 4096 and 1808. A stream that ends early throws.
		/// </summary>
		void WriteLiteral(MailMessage message, Stream stream, int length, bool reportProgress) {
			if (reportProgress)
				SetTransferState(message, stream, MailClientTransferState.Uploading, length);
			try
			{
				int written = 0;
				byte[] buffer = new byte[4096];
				while (written < length)
				{
					UpdateActivity();
					int read = stream.Read(buffer, 0, Math.Min(4096, length - written));
					if (read == 0)
						throw new System.InvalidOperationException("Not enough data in a stream.");
					connection.Write(buffer, 0, read);
					written += read;
					if (reportProgress)
						RaiseProgress(message, stream, written, read, length);
				}
			}
			finally
			{
				// The transfer state is reset even when writing fails, so a later transfer starts
				// from None.
				if (reportProgress)
					SetTransferState(message, stream, MailClientTransferState.None, 0);
			}
			ReportCommand(length);
		}

		/// <summary>
		/// In untagged mode this returns null when no data arrives within a 1 ms poll. In every
		/// other mode the client must already be Reading.
		/// </summary>
		ImapResponse ReadResponse(string command, ImapResponseKind kind, string tag, bool keepState) {
			if (kind == ImapResponseKind.Untagged)
			{
				if (!connection.Poll(1))
					return null;
				SetState(MailClientState.Reading);
			}
			else
			{
				switch (state)
				{
					case MailClientState.Disposed:
						throw new ObjectDisposedException(ComponentName);
					case MailClientState.Reading:
						break;
					default:
						throw new System.InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
				}
			}
			ArrayList lines = new ArrayList();
			ArrayList literals = new ArrayList();
			ImapListProcessingType listType = ImapListProcessingType.MessageList;
			bool reportList = false;
			// FETCH and LIST replies raise a list-processing event for each untagged line,
			// numbered from 1.
			switch (command)
			{
				case "UID FETCH":
				case "FETCH":
					listType = ImapListProcessingType.MessageList;
					reportList = true;
					break;
				case "LIST":
				case "LSUB":
					listType = ImapListProcessingType.FolderList;
					reportList = true;
					break;
			}
			int count = 0;
			for (; ; )
			{
				string responseLine = ReadResponseLine(command, literals);
				if (tag != null && responseLine.StartsWith(tag))
				{
					if (kind == ImapResponseKind.TaggedOrContinuation)
						kind = ImapResponseKind.Tagged;
					SetState(MailClientState.Ready);
					// The tag must be followed by a space and is then removed, so "R00002 OK done"
					// becomes the status line "OK done".
					if (responseLine.Length <= tag.Length || responseLine[tag.Length] != ' ')
						throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
					responseLine = responseLine.Substring(tag.Length + 1);
					return new ImapResponse(lines, responseLine, kind, literals);
				}
				// A continuation ends the read, and TaggedOrContinuation becomes Continuation.
				// Unless keepState is set, the state goes to Sending so the caller can write.
				if (responseLine.StartsWith("+ ") || responseLine == "+")
				{
					if (kind == ImapResponseKind.TaggedOrContinuation)
						kind = ImapResponseKind.Continuation;
					if (!keepState)
						SetState(MailClientState.Sending);
					return new ImapResponse(lines, responseLine, kind, literals);
				}
				if (!responseLine.StartsWith("* "))
					throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
				if (responseLine.Length < 3)
					throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
				lines.Add(responseLine);
				if (reportList)
					OnListProcessing(this, new ImapListProcessingEventArgs(asyncOperation, command, responseLine, listType, ++count));
				// Untagged reads stop once no more data arrives within the poll; the other modes
				// keep reading until a tagged or continuation line.
				if (kind != ImapResponseKind.Untagged || connection.Poll(1))
					continue;
				break;
			}
			// An untagged response has no status line, so the status text passed is null.
			return new ImapResponse(lines, null, kind, literals);
		}

		/// <summary>
		/// Each line ending in "{n}" is followed by n literal bytes. They are stored in literals,
		/// the marker becomes "{index}", and the next line is appended. Example: "* 1 FETCH (BODY[]
		/// {342}" reads 342 bytes into slot 0, becomes "* 1 FETCH (BODY[] {0}", then the next line
		/// ")" is added.
		/// </summary>
		string ReadResponseLine(string command, ArrayList literals) {
			string line = ReadLine();
			if (line.Length < 1)
				throw new ImapException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
			if (!line.EndsWith("}"))
				return line;
			StringBuilder result = new StringBuilder();
			do
			{
				// Searching from Length-2 skips the closing '}' so the matching '{' is found.
				int openIndex = line.LastIndexOf('{', line.Length - 2);
				if (openIndex < 0)
					throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);

				int closeIndex = line.IndexOf('}', openIndex + 1);
				if (closeIndex != line.Length - 1)
					throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);

				int length;
				try
				{
					// A count that does not parse or overflows becomes 0, which stores an empty
					// literal and reads no bytes.
					length = int.Parse(line.Substring(openIndex + 1, line.Length - openIndex - 2), CultureInfo.InvariantCulture);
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
					throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);

				byte[] data;
				if (length > 0)
				{
					bool reportProgress = false;
					switch (command)
					{
						case "FETCH":
						case "UID FETCH":
							// Progress is reported only for FETCH literals over 128 bytes.
							if (length > 128)
								reportProgress = true;
							break;
					}
					int received = 0;
					if (reportProgress)
						SetTransferState((MailMessage)null, null, MailClientTransferState.Downloading, length);
					try
					{
						// The read buffer is capped at 64 KB, while the full literal is collected
						// in memory.
						byte[] chunk = new byte[Math.Min(65536, length)];
						MemoryStream content = new MemoryStream();
						while (received < length)
						{
							UpdateActivity();
							int read = connection.Read(chunk, 0, Math.Min(chunk.Length, length - received));
							content.Write(chunk, 0, read);
							received += read;
							if (reportProgress)
								RaiseProgress(null, null, received, read, length);
						}
						data = content.ToArray();
					}
					finally
					{
						if (reportProgress)
							SetTransferState(null, null, MailClientTransferState.None, 0);
					}
					ReportResponse(length);
				}
				else
					data = new byte[0];
				// The literal is replaced by its index in literals, so later parsing can look the
				// bytes up.
				line = string.Concat(line.Substring(0, openIndex), "{", literals.Count, "}");
				result.Append(line);
				literals.Add(data);
				line = ReadLine();
			} while (line.EndsWith("}"));
			result.Append(line);
			return result.ToString();
		}

		void WriteLine(string commandLine) {
			this.WriteLine(commandLine, null);
		}
		/// <summary>
		/// A null logText logs the full line, an empty one logs nothing, and any other value is
		/// logged instead of the line. Socket errors and ConnectionClosed errors close the
		/// connection before the error is passed on.
		/// </summary>
		void WriteLine(string commandLine, string logText) {
			try
			{
				SetState(MailClientState.Sending);
				UpdateActivity();
				byte[] data = encoding.GetBytes(commandLine + "\r\n");
				connection.Write(data, 0, data.Length);
				if (logText != null)
				{
					if (logText.Length > 0)
						ReportCommand(logText);
				}
				else
					ReportCommand(commandLine);
				SetState(MailClientState.Reading);
			}
			catch (ImapException exception)
			{
				if (exception.Status == MailClientExceptionStatus.ConnectionClosed)
					CloseConnection();
				throw;
			}
			catch (SocketException exception)
			{
				CloseConnection();
				throw new ImapException(exception.Message, exception, MailClientExceptionStatus.SocketError);
			}
		}

		string ReadLine() {
			try
			{
				// ReadLine marks Reading and refreshes activity before blocking, and it closes the
				// connection on socket errors just as WriteLine does.
				SetState(MailClientState.Reading);
				UpdateActivity();
				int length;
				string line = connection.ReadLine(out length);
				ReportResponse(line);
				return line;
			}
			catch (ImapException exception)
			{
				if (exception.Status == MailClientExceptionStatus.ConnectionClosed)
					CloseConnection();
				throw;
			}
			catch (SocketException exception)
			{
				CloseConnection();
				throw new ImapException(exception.Message, exception, MailClientExceptionStatus.SocketError);
			}
		}

		string NextTag() {
			// Five uppercase hex digits: 1 gives "R00001" and 255 gives "R000FF". Values above
			// 0xFFFFF simply get more digits.
			return string.Format(CultureInfo.InvariantCulture, "{0}{1:X5}", TagPrefix, nextTagNumber++);
		}

		/// <summary>
		/// Trims the host and, when port is 0, picks 993 for implicit TLS and 143 otherwise. The
		/// checks run after this defaulting, so only non-zero ports outside 1 to 65535 are
		/// rejected.
		/// </summary>
		void CheckServer(ref string host, ref int port, SecurityMode securityMode) {
			if (host == null)
				throw new ArgumentNullException("serverName");
			host = host.Trim();
			if (host.Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			if (port == 0)
			{
				if (securityMode != SecurityMode.Implicit)
					port = DefaultPort;
				else
					port = DefaultImplicitSslPort;
			}
			if ( !NetworkHelpers.IsValidHostName(host))
				throw new ArgumentException("Hostname is invalid.", "serverName");
			if (port < 1 || port > 65535)
				throw new ArgumentOutOfRangeException("serverPort", port, "Port is out of range of valid values.");
		}
	}
}
