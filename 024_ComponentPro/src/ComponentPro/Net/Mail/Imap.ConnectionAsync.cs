/*
 * Gets messages, headers and message parts from an IMAP session and exposes the client's
 * operations as task-returning methods with completion events. The retrieval helpers all go
 * through FetchMessageData, DownloadPart or FetchMessagesCore. They then copy the bytes into a
 * caller's stream or a new file, parse them into a MimeMessage or MailMessage, or return message
 * info trimmed to the requested envelope parts. Each public XxxAsync method checks its arguments
 * on the calling thread. It then passes a numeric AsyncMethodId and a packed object array to
 * AsyncHelper.RunAsync, with the static InvokeAsyncMethod as the dispatcher that unpacks the array
 * by position and calls the matching Core method. The order and boxed types in each packed array
 * must match the casts in that dispatcher. Overloads without a callback route completion to a
 * protected OnXxxCompleted method, which raises an event whose handler field is updated through a
 * lock-free compare-and-swap loop.
 */
namespace ComponentPro.Net.Mail {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Net.Sockets;
	using System.Security.Authentication;
	using System.Threading;
	using System.Threading.Tasks;

	public partial class Imap : Component, IAsyncOperationOwner {

		#region Message Retrieval

		/// <summary>
		/// Fetches the message with this sequence number into one byte array, passing FlagBit29,
		/// offset and length through unchanged. It writes the whole array to output in a single
		/// call and returns the array length, so the returned count is always exactly the number of
		/// bytes written.
		/// </summary>
		long DownloadMessageCore(int sequenceNumber, Stream output, long offset, int length) {
			byte[] data = FetchMessageData(sequenceNumber, FlagBit29, offset, length);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		/// <summary>
		/// Same as the sequence-number form, but the message is addressed by its unique id; the
		/// return value is again the length of the fetched array.
		/// </summary>
		long DownloadMessageCore(string uniqueId, Stream output, long offset, int length) {
			byte[] data = FetchMessageData(uniqueId, FlagBit29, offset, length);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		/// <summary>
		/// Opens the target file through MailFileHelper, whose error factory turns file failures
		/// into an ImapException with OperationFailure status, then delegates to the stream
		/// overload. The using block closes the file whether or not the fetch throws.
		/// </summary>
		long DownloadMessageCore(int sequenceNumber, string fileName, long offset, int length) {
			using (Stream stream = MailFileHelper.CreateFile(fileName, (text, error) => new ImapException(text, error, MailClientExceptionStatus.OperationFailure))) {
				return DownloadMessageCore(sequenceNumber, stream, offset, length);
			}
		}

		/// <summary>
		/// Unique-id counterpart of the file overload, with the same file-error mapping and the
		/// same guaranteed close of the stream.
		/// </summary>
		long DownloadMessageCore(string uniqueId, string fileName, long offset, int length) {
			using (Stream stream = MailFileHelper.CreateFile(fileName, (text, error) => new ImapException(text, error, MailClientExceptionStatus.OperationFailure))) {
				return DownloadMessageCore(uniqueId, stream, offset, length);
			}
		}

		/// <summary>
		/// Wraps the fetched bytes (requested with FlagBit29 and -1L, -1 as offset and length) in a
		/// MemoryStream and parses them into a new MimeMessage. Each Config flag ORs in its own
		/// tolerance option, so with both flags set the message carries IgnoreUnparsableHeaders and
		/// IgnoreInvalidMime together.
		/// </summary>
		MimeMessage LoadMimeMessage(int sequenceNumber) {
			MemoryStream stream = new MemoryStream(FetchMessageData(sequenceNumber, FlagBit29, -1L, -1));
			MimeMessage message = new MimeMessage();
			if (Config.AcceptInvalidHeaders) {
				message.Options |= MimeOptions.IgnoreUnparsableHeaders;
			}
			if (Config.AcceptInvalidMime) {
				message.Options |= MimeOptions.IgnoreInvalidMime;
			}
			// Load runs only after both options are set, so they are in effect while this stream
			// is parsed; a parse failure propagates to the caller.
			message.Load(stream);
			return message;
		}

		/// <summary>
		/// Unique-id twin of the sequence-number loader, with the same option handling, applied
		/// before Load for the same reason.
		/// </summary>
		MimeMessage LoadMimeMessage(string uniqueId) {
			MemoryStream stream = new MemoryStream(FetchMessageData(uniqueId, FlagBit29, -1L, -1));
			MimeMessage message = new MimeMessage();
			if (Config.AcceptInvalidHeaders) {
				message.Options |= MimeOptions.IgnoreUnparsableHeaders;
			}
			if (Config.AcceptInvalidMime) {
				message.Options |= MimeOptions.IgnoreInvalidMime;
			}
			message.Load(stream);
			return message;
		}

		/// <summary>
		/// Parses through LoadMimeMessage and wraps the result in a MailMessage, so the Config
		/// tolerance flags also apply here.
		/// </summary>
		MailMessage GetMailMessageCore(int sequenceNumber) {
			MimeMessage message = LoadMimeMessage(sequenceNumber);
			return new MailMessage(message);
		}

		/// <summary>
		/// Unique-id form: it parses through the unique-id loader and wraps the result the same
		/// way.
		/// </summary>
		MailMessage GetMailMessageCore(string uniqueId) {
			MimeMessage message = LoadMimeMessage(uniqueId);
			return new MailMessage(message);
		}

		/// <summary>
		/// Header download: it passes FlagBit28 rather than the FlagBit29 used for full downloads,
		/// writes every fetched byte to output and returns that count.
		/// </summary>
		long DownloadMessageHeadersCore(int sequenceNumber, Stream output) {
			byte[] data = FetchMessageData(sequenceNumber, FlagBit28, -1L, -1);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		/// <summary>
		/// Unique-id counterpart of the header download, which also returns the number of bytes
		/// written to output.
		/// </summary>
		long DownloadMessageHeadersCore(string uniqueId, Stream output) {
			byte[] data = FetchMessageData(uniqueId, FlagBit28, -1L, -1);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		/// <summary>
		/// The result depends on output and on success. With output null and a successful download,
		/// a private MemoryStream collects the part and its bytes are returned. With a caller's
		/// stream, the part goes there and null is returned even on success. On failure, the method
		/// throws when throwOnError is true and otherwise returns null, so a null result alone does
		/// not tell success from failure.
		/// </summary>
		byte[] DownloadMessagePartCore(ImapMessageSet messageSet, string partId, Stream output, bool throwOnError) {
			MemoryStream buffer;
			if (output == null) {
				output = buffer = new MemoryStream();
			} else {
				buffer = null;
			}

			// DownloadPart reports failure by returning false instead of throwing, which is why
			// throwOnError decides here between raising an ImapException and quietly returning
			// null.
			if (!DownloadPart(messageSet, partId, false, output)) {
				if (throwOnError) {
					throw new ImapException("Error while downloading message part.", MailClientExceptionStatus.OperationFailure);
				}
				return null;
			}

			// buffer is non-null only when this method created it, so a caller's stream is never
			// read back or returned as an array.
			if (buffer != null) {
				return buffer.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Sends envelopeParts, cast to int, as the fetch mask with the true flag, then records the
		/// requested parts on the collection through SupportedFields before returning it.
		/// </summary>
		ImapMessageCollection ListMessagesCore(ImapMessageSet messageSet, ImapEnvelopeParts envelopeParts) {
			ImapMessageCollection messages = FetchMessagesCore(messageSet, (int)envelopeParts, true, 0L, -1);
			messages.SupportedFields(envelopeParts);
			return messages;
		}

		/// <summary>
		/// Fetches a one-message set built from the sequence number, looks the entry up by the same
		/// number and throws ImapException when the reply lacks it. The requested parts then go to
		/// ResetUnrequestedFields before the message is returned.
		/// </summary>
		ImapMessage GetMessageInfoCore(int sequenceNumber, ImapEnvelopeParts envelopeParts) {
			ImapMessageCollection messages = FetchMessagesCore(ImapMessageSet.FromSingle(sequenceNumber), (int)envelopeParts, false, 0L, -1);
			ImapMessage message = messages.Find(sequenceNumber);
			if (message == null) {
				throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
			}
			message.ResetUnrequestedFields(envelopeParts);
			return message;
		}

		/// <summary>
		/// Unique-id form: it builds the set and searches the reply by unique id, with the same
		/// not-found exception and field reset.
		/// </summary>
		ImapMessage GetMessageInfoCore(string uniqueId, ImapEnvelopeParts envelopeParts) {
			ImapMessageCollection messages = FetchMessagesCore(ImapMessageSet.FromSingle(uniqueId), (int)envelopeParts, false, 0L, -1);
			ImapMessage message = messages.Find(uniqueId);
			if (message == null) {
				throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
			}
			message.ResetUnrequestedFields(envelopeParts);
			return message;
		}

		#endregion Message Retrieval

		#region Async Infrastructure

		/// <summary>
		/// Exposes the asyncOperation field only through the explicit IAsyncOperationOwner
		/// implementation, so code must cast to that interface to read or replace the current
		/// operation.
		/// </summary>
		AsyncOperation IAsyncOperationOwner.CurrentOperation {
			get { return asyncOperation; }
			set { asyncOperation = value; }
		}

		/// <summary>
		/// Static so that it can be handed to AsyncHelper.RunAsync as a delegate; the instance is
		/// cast back to Imap. Each case unboxes args by position, so the array packed by the public
		/// method must match exactly. For example, Connect packs { serverName, serverPort, security
		/// } and is read here as string, int and SecurityMode. A wrong order or boxed type fails at
		/// run time with InvalidCastException, not at compile time. Cases whose Core method returns
		/// void return null, so their task result is null.
		/// </summary>
		static object InvokeAsyncMethod(object instance, AsyncOperation operation, int methodId, params object[] args) {
			Imap imap = (Imap)instance;
			switch ((AsyncMethodId)methodId) {
				case AsyncMethodId.Connect:
					// Connect is the only case that receives the AsyncOperation, passed as the
					// last argument, with null in the third position.
					return imap.ConnectCore((string)args[0], (int)args[1], null, (SecurityMode)args[2], operation);
				case AsyncMethodId.Disconnect:
					return imap.DisconnectCore();
				case AsyncMethodId.UpgradeConnection:
					// SecureCore always gets null here, because the packed array for this id is
					// empty.
					imap.SecureCore(null);
					return null;
				case AsyncMethodId.AuthenticateWithCredentials:
					// The token overload reuses this id with null in args[0] and the token in
					// args[1], so AuthenticateCore receives the token where a password would go.
					imap.AuthenticateCore((string)args[0], (string)args[1], (ImapAuthenticationMethod)args[2]);
					return null;
				case AsyncMethodId.Authenticate:
					imap.AuthenticateCore((ImapAuthenticationMethod)args[0]);
					return null;
				case AsyncMethodId.Idle:
					return imap.IdleCore((int)args[0]);
				case AsyncMethodId.SendCommand:
					imap.SendCommandCore((string)args[0], (object[])args[1]);
					return null;
				case AsyncMethodId.ReadResponse:
					return imap.ReadResponseCore();
				case AsyncMethodId.DeleteMessage:
					imap.DeleteMessageCore((ImapMessageSet)args[0]);
					return null;
				case AsyncMethodId.FlagMessage:
					imap.FlagMessageCore((ImapMessageSet)args[0], (ImapFlagModifier)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
					return null;
				case AsyncMethodId.DownloadMessageToStream:
					// Unboxing requires the exact boxed type: args[2] must be a boxed long and
					// args[3] a boxed int. A boxed int offset would throw InvalidCastException
					// even though the value would fit.
					return imap.DownloadMessageCore((int)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
				case AsyncMethodId.DownloadMessageByUidToStream:
					return imap.DownloadMessageCore((string)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
				case AsyncMethodId.DownloadMessageToFile:
					return imap.DownloadMessageCore((int)args[0], (string)args[1], (long)args[2], (int)args[3]);
				case AsyncMethodId.DownloadMessageByUidToFile:
					return imap.DownloadMessageCore((string)args[0], (string)args[1], (long)args[2], (int)args[3]);
				case AsyncMethodId.GetMailMessage:
					return imap.GetMailMessageCore((int)args[0]);
				case AsyncMethodId.GetMailMessageByUid:
					return imap.GetMailMessageCore((string)args[0]);
				case AsyncMethodId.DownloadMessageHeaders:
					return imap.DownloadMessageHeadersCore((int)args[0], (Stream)args[1]);
				case AsyncMethodId.DownloadMessageHeadersByUid:
					return imap.DownloadMessageHeadersCore((string)args[0], (Stream)args[1]);
				case AsyncMethodId.DownloadMessagePart:
					// args[2] may be null here; DownloadPartCore then buffers the part itself and
					// returns its bytes as the task result.
					return imap.DownloadMessagePartCore((ImapMessageSet)args[0], (string)args[1], (Stream)args[2], (bool)args[3]);
				case AsyncMethodId.GetMessageInfo:
					return imap.GetMessageInfoCore((int)args[0], (ImapEnvelopeParts)args[1]);
				case AsyncMethodId.GetMessageInfoByUid:
					return imap.GetMessageInfoCore((string)args[0], (ImapEnvelopeParts)args[1]);
				case AsyncMethodId.SearchMessages:
					return imap.SearchMessagesCore((ImapMessageSet)args[0], (ImapEnvelopeParts)args[1], (ImapCriterion[])args[2]);
				case AsyncMethodId.ListMessages:
					return imap.ListMessagesCore((ImapMessageSet)args[0], (ImapEnvelopeParts)args[1]);
				case AsyncMethodId.SelectFolder:
					imap.SelectFolderCore((string)args[0], (bool)args[1]);
					return null;
				case AsyncMethodId.ListFoldersExtended:
					return imap.ListFoldersCore((string)args[0], (bool)args[1], (bool)args[2]);
				case AsyncMethodId.ListFolders:
					return imap.ListFoldersCore((string)args[0], (bool)args[1], (bool)args[2]);
				case AsyncMethodId.GetFolder:
					return imap.GetFolderCore((string)args[0]);
				case AsyncMethodId.CloseFolder:
					imap.CloseFolderCore((bool)args[0]);
					return null;
				case AsyncMethodId.DeleteFolder:
					imap.DeleteFolder((string)args[0]);
					return null;
				case AsyncMethodId.Purge:
					imap.PurgeCore();
					return null;
				case AsyncMethodId.ExecuteCommand:
					return imap.ExecuteCommand((string)args[0], (object[])args[1]);
				case AsyncMethodId.CopyMessage:
					return imap.CopyMessageCore((ImapMessageSet)args[0], (string)args[1]);
				case AsyncMethodId.MoveMessage:
					imap.MoveMessage((ImapMessageSet)args[0], (string)args[1]);
					return null;
				case AsyncMethodId.FolderExists:
					return imap.FolderExistsCore((string)args[0]);
				case AsyncMethodId.UploadMessageWithDate:
					return imap.UploadMessageWithDateCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (MailDateTime)args[3], (string[])args[4]);
				case AsyncMethodId.UploadMailMessage:
					return imap.UploadMessageCore((string)args[0], (MailMessage)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
				case AsyncMethodId.UploadMessageFromText:
					return imap.UploadMessageCore((string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (ImapMessageFlags)args[5], (string[])args[6]);
				case AsyncMethodId.UploadMessageFromStream:
					return imap.UploadMessageCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
				case AsyncMethodId.UploadMessageFromFile:
					return imap.UploadMessageCore((string)args[0], (string)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
				default:
					// Reached only for an id not listed above; the message includes both the
					// numeric id and ComponentName.
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, ComponentName));
			}
		}

		/// <summary>
		/// Adds a handler without a lock. It snapshots the field, builds the combined delegate, and
		/// CompareExchange stores it only if the field still holds the snapshot; otherwise it
		/// retries with the value actually found. For example, thread A snapshots H1 while thread B
		/// stores H1+H2 first. A's exchange then returns H1+H2, A loops and combines onto that, and
		/// neither handler is lost. The casts go through object because the constraint is only
		/// class, not Delegate.
		/// </summary>
		static void AddEventHandler<T>(ref T handlerField, T value) where T : class {
			T current = handlerField;
			T previous;
			do {
				previous = current;
				T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
				current = Interlocked.CompareExchange(ref handlerField, combined, previous);
			} while (current != previous);
		}

		/// <summary>
		/// Removal mirrors the add loop. Delegate.Remove yields null once the last handler is gone,
		/// so the field becomes null and the matching OnXxxCompleted method invokes nothing.
		/// </summary>
		static void RemoveEventHandler<T>(ref T handlerField, T value) where T : class {
			T current = handlerField;
			T previous;
			do {
				previous = current;
				T remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
				current = Interlocked.CompareExchange(ref handlerField, remaining, previous);
			} while (current != previous);
		}

		#endregion Async Infrastructure

		#region Events

		#region AuthenticateAsync

		/// <summary>
		/// Occurs when an asynchronous authentication operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous authentication operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted {
			// Each event keeps its own backing field (asyncCompletedHandler1 here, then
			// stringCompletedHandler1 and 2, asyncCompletedHandler2 and 3, and
			// responseCompletedHandler), so a new event needs a field of its own or it would share
			// handlers.
			add => AddEventHandler(ref asyncCompletedHandler1, value);

			remove => RemoveEventHandler(ref asyncCompletedHandler1, value);
		}

		/// <summary>
		/// Raises the <see cref="AuthenticateCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event argument.</param>
		protected virtual void OnAuthenticateCompleted(object sender,
			AsyncCompletedEventArgs e) {
			// The null-conditional call reads the field once, so a handler removed on another
			// thread between the check and the call cannot cause a NullReferenceException.
			asyncCompletedHandler1?.Invoke(sender, e);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		/// <returns>Task instance.</returns>
		public Task AuthenticateAsync(
			ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback,
			object? userState) {
			// Packs only the method into the array for the Authenticate id; this overload checks
			// no arguments before starting the operation.
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.Authenticate, new object[] { authenticationMethod });
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task AuthenticateAsync(ImapAuthenticationMethod authenticationMethod,
			object? userState) {
			// Overloads without a callback pass OnAuthenticateCompleted, so their completion
			// raises AuthenticateCompleted and reaches any subclass override of that method.
			return AuthenticateAsync(authenticationMethod,
				OnAuthenticateCompleted, userState);
		}

		public Task AuthenticateAsync(
			ImapAuthenticationMethod authenticationMethod) {
			return AuthenticateAsync(authenticationMethod,
				OnAuthenticateCompleted, null);
		}

		/// <summary>
		/// All checks run on the calling thread before any task starts. A null token throws
		/// ArgumentNullException, a token that is empty after Trim (for example "  ") throws
		/// ArgumentException, and any method other than OAuth20 throws ImapException. The token
		/// then travels under the AuthenticateWithCredentials id with a null user name.
		/// </summary>
		public Task AuthenticateAsync(string token,
			ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback,
			object? userState) {
			if (token == null) {
				throw new ArgumentNullException(nameof(token));
			}

			if (token.Trim().Length < 1) {
				throw new ArgumentException("Argument cannot be empty.", nameof(token));
			}

			if (authenticationMethod != ImapAuthenticationMethod.OAuth20) {
				throw new ImapException(string.Format(
					"Authentication method {0} is not token-based.", authenticationMethod),
					MailClientExceptionStatus.OperationFailure);
			}

			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.AuthenticateWithCredentials, new object[] { null, token, authenticationMethod });
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task AuthenticateAsync(string token,
			ImapAuthenticationMethod authenticationMethod, object? userState) {
			return AuthenticateAsync(token, authenticationMethod,
				OnAuthenticateCompleted, userState);
		}

		public Task AuthenticateAsync(string token,
			ImapAuthenticationMethod authenticationMethod) {
			return AuthenticateAsync(token, authenticationMethod,
				OnAuthenticateCompleted, null);
		}

		/// <summary>
		/// Checks userName before password, so when both are null the userName error is the one
		/// reported; whitespace-only values such as " " are rejected just like empty ones.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password,
			ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback,
			object? userState) {
			if (userName == null) {
				throw new ArgumentNullException(nameof(userName));
			}

			if (userName.Trim().Length < 1) {
				throw new ArgumentException("Argument cannot be empty.", nameof(userName));
			}

			if (password == null) {
				throw new ArgumentNullException(nameof(password));
			}

			if (password.Trim().Length < 1) {
				throw new ArgumentException("Argument cannot be empty.", nameof(password));
			}

			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.AuthenticateWithCredentials, new object[] { userName, password,
				authenticationMethod });
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task AuthenticateAsync(string userName, string password,
			ImapAuthenticationMethod authenticationMethod, object? userState) {
			return AuthenticateAsync(userName, password, authenticationMethod,
				OnAuthenticateCompleted, userState);
		}

		public Task AuthenticateAsync(string userName, string password,
			ImapAuthenticationMethod authenticationMethod) {
			return AuthenticateAsync(userName, password, authenticationMethod,
				OnAuthenticateCompleted, null);
		}

		/// <summary>
		/// Overloads without an explicit method fall back to ImapAuthenticationMethod.Auto and then
		/// take the same validation path.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password,
			AsyncCompletedEventHandler callback, object? userState) {
			return AuthenticateAsync(userName, password, ImapAuthenticationMethod.Auto,
				callback, userState);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task AuthenticateAsync(string userName, string password,
			object? userState) {
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
		}

		public Task AuthenticateAsync(string userName, string password) {
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, null);
		}

		#endregion AuthenticateAsync

		#region ConnectAsync

		/// <summary>
		/// Occurs when an asynchronous ConnectAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> ConnectCompleted {
			add => AddEventHandler(ref stringCompletedHandler1, value);

			remove => RemoveEventHandler(ref stringCompletedHandler1, value);
		}

		/// <summary>
		/// Raises the <see cref="ConnectCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event data.</param>
		protected virtual void OnConnectCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<string> e) {
			stringCompletedHandler1?.Invoke(sender, e);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(
			string serverName, ExtendedAsyncCompletedEventHandler<string> callback, object? userState) {
			// Fills in DefaultPort and SecurityMode.None before CheckServer sees the values in the
			// full overload.
			return ConnectAsync(serverName, DefaultPort, SecurityMode.None, callback,
				userState);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(string serverName, object? userState) {
			return ConnectAsync(serverName, OnConnectCompleted, userState);
		}

		public Task<string> ConnectAsync(string serverName) {
			return ConnectAsync(serverName, OnConnectCompleted, null);
		}

		/// <returns>Response message from IMAP server.</returns>
		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(
			string serverName, int serverPort, ExtendedAsyncCompletedEventHandler<string> callback,
			object? userState) {
			return ConnectAsync(serverName, serverPort, SecurityMode.None, callback, userState);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(
			string serverName, int serverPort, object? userState) {
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
		}

		public Task ConnectAsync(string serverName, int serverPort) {
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, null);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(string serverName,
			int serverPort, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback,
			object? userState) {
			// CheckServer takes serverName and serverPort by ref before they are packed, so the
			// dispatcher sees whatever values it leaves. It runs before RunAsync, so any exception
			// it throws reaches the caller directly rather than through the returned task.
			CheckServer(ref serverName, ref serverPort, security);
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.Connect, new object[] { serverName, serverPort, security });
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task ConnectAsync(string serverName, int serverPort,
			SecurityMode security, object? userState) {
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}

		public Task ConnectAsync(
			string serverName, int serverPort, SecurityMode security) {
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
		}

		/// <returns>Response message from IMAP server.</returns>
		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(string serverName, SecurityMode security,
			ExtendedAsyncCompletedEventHandler<string> callback, object? userState) {
			// Port 0 means "choose from the security mode" and is resolved by
			// CheckServer.
			return ConnectAsync(serverName, 0, security, callback, userState);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> ConnectAsync(string serverName,
			SecurityMode security, object? userState) {
			// Uses the same port-0 convention as the callback overload above, with completion
			// routed to OnConnectCompleted.
			return ConnectAsync(serverName, 0, security, OnConnectCompleted, userState);
		}

		public Task<string> ConnectAsync(string serverName, SecurityMode security) {
			return ConnectAsync(serverName, 0, security, OnConnectCompleted, null);
		}

		#endregion ConnectAsync

		#region DisconnectAsync

		/// <summary>
		/// Occurs when an asynchronous DisconnectAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> DisconnectCompleted {
			add => AddEventHandler(ref stringCompletedHandler2, value);

			remove => RemoveEventHandler(ref stringCompletedHandler2, value);
		}

		/// <summary>
		/// Raises the <see cref="DisconnectCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event data.</param>
		protected virtual void OnDisconnectCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<string> e) {
			stringCompletedHandler2?.Invoke(sender, e);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		/// <returns>Response message from IMAP server.</returns>
		public Task<string> DisconnectAsync(ExtendedAsyncCompletedEventHandler<string> callback, object? userState) {
			// Packs an empty array because DisconnectCore takes no arguments; the task result is
			// the string that DisconnectCore returns.
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.Disconnect, new object[0]);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task<string> DisconnectAsync(object? userState) {
			return DisconnectAsync(OnDisconnectCompleted, userState);
		}

		public Task<string> DisconnectAsync() {
			return DisconnectAsync(OnDisconnectCompleted, null);
		}

		#endregion DisconnectAsync

		#region UpgradeConnectionAsync

		/// <summary>
		/// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted {
			// Handlers for this event live in asyncCompletedHandler2, separate from the
			// authentication event's asyncCompletedHandler1.
			add => AddEventHandler(ref asyncCompletedHandler2, value);

			remove => RemoveEventHandler(ref asyncCompletedHandler2, value);
		}

		/// <summary>
		/// Raises the <see cref="UpgradeConnectionCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event argument.</param>
		protected virtual void OnUpgradeConnectionCompleted(
			object sender, AsyncCompletedEventArgs e) {
			asyncCompletedHandler2?.Invoke(sender, e);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object? userState) {
			// SecureCore is always called with null from the dispatcher, so this path
			// has no caller-supplied options.
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.UpgradeConnection, new object[0]);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task UpgradeConnectionAsync(object? userState) {
			// Completion routes to OnUpgradeConnectionCompleted, so UpgradeConnectionCompleted
			// subscribers are notified.
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
		}

		public Task UpgradeConnectionAsync() {
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, null);
		}

		#endregion UpgradeConnectionAsync

		#region ReadResponseAsync

		/// <summary>
		/// Occurs when an asynchronous ReadResponseAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<ImapResponse> ReadResponseCompleted {
			add => AddEventHandler(ref responseCompletedHandler, value);

			remove => RemoveEventHandler(ref responseCompletedHandler, value);
		}

		/// <summary>
		/// Raises the <see cref="ReadResponseCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event argument.</param>
		protected virtual void OnReadResponseCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<ImapResponse> e) {
			responseCompletedHandler?.Invoke(sender, e);
		}

		/// <param name="callback">Callback for asynchronous completion.</param>
		/// <param name="userState">User state passed to the callback.</param>
		public Task<ImapResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<ImapResponse> callback,
			object? userState) {
			// Packs nothing; the task result is the ImapResponse produced by ReadResponseCore.
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.ReadResponse, new object[0]);
		}

		/// <param name="userState">User state passed to the callback.</param>
		public Task<ImapResponse> ReadResponseAsync(object? userState) {
			return ReadResponseAsync(OnReadResponseCompleted, userState);
		}

		public Task<ImapResponse> ReadResponseAsync() {
			return ReadResponseAsync(OnReadResponseCompleted, null);
		}

		#endregion ReadResponseAsync

		#region SendCommandAsync

		/// <summary>
		/// Occurs when an asynchronous SendCommandAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCommandCompleted {
			add => AddEventHandler(ref asyncCompletedHandler3, value);

			remove => RemoveEventHandler(ref asyncCompletedHandler3, value);
		}

		/// <summary>
		/// Raises the <see cref="SendCommandCompleted" /> event.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">Event data.</param>
		protected virtual void OnSendCommandCompleted(
			object sender,
			AsyncCompletedEventArgs e) {
			asyncCompletedHandler3?.Invoke(sender, e);
		}

		/// <param name="callback">
		/// An <see cref="AsyncCompletedEventHandler" /> that is invoked when the operation
		/// completes.
		/// </param>
		/// <param name="userState">User state passed to the <c>callback</c>.</param>
		public Task SendCommandAsync(string command, object[] parameters,
			AsyncCompletedEventHandler callback, object? userState) {
			// A null or whitespace-only command and a null parameters array are rejected on the
			// calling thread; an empty parameters array is accepted. The array is packed as one
			// element, so the dispatcher reads it back whole as args[1] instead of spreading it.
			if (command == null) {
				throw new ArgumentNullException(nameof(command));
			}

			if (command.Trim().Length < 1) {
				throw new ArgumentException("Argument cannot be empty.", nameof(command));
			}

			if (parameters == null) {
				throw new ArgumentNullException(nameof(parameters));
			}

			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
				(int)AsyncMethodId.SendCommand, new object[] { command, parameters });
		}

		/// <param name="userState">User state passed to the <c>callback</c>.</param>
		public Task SendCommandAsync(string command, object[] parameters, object? userState) {
			// Routes completion to OnSendCommandCompleted, so SendCommandCompleted subscribers see
			// the result; the argument checks are those of the callback overload.
			return SendCommandAsync(command, parameters, OnSendCommandCompleted, userState);
		}

		#endregion SendCommandAsync

		#endregion Events
	}
}
