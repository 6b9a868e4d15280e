using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace ComponentPro.Net.Mail {
	/// <summary>
	/// Provides support for client connections to IMAP4 server to allow download, upload and search email messages. Also the mailboxes in an IMAP server can be managed.
	/// </summary>
	public partial class Imap : Component {
		/// <summary>
		/// Event that will be raised when an asynchronous UndeleteMessageAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UndeleteMessageAsync operation completes.")]
		public event AsyncCompletedEventHandler UndeleteMessageCompleted {
			add { z += value; }
			remove { z -= value; }
		}

		/// <summary>
		/// Raises the UndeleteMessageCompleted event. This method can also be used by subclasses.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnUndeleteMessageCompleted(object sender, AsyncCompletedEventArgs e) {
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot leave the call running on null.
			AsyncCompletedEventHandler handler = z;
			// When nobody has subscribed, the completion is dropped silently.
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Begins to remove the deleted flag from messages in the selected mailbox on the Imap server identified by specified message set. Call the GetRemainingReferences method to get the remaining references of messages that are not removed the deleted flag.
		/// </summary>
		/// <param name="messageSet">A message set representing the messages in the selected mailbox to set the flags.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, Object userState = null) {
			if (messageSet == null) {
				throw new ArgumentNullException("messageSet");
			}
			// Undeleting removes the Deleted flag through the general flag-modify command. Every
			// undelete overload ends here, so this is the only place the message set is
			// null-checked. The check throws on the caller's thread before any background work
			// starts.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.ModifyFlags, messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted);
		}

		/// <summary>
		/// Begins to remove the deleted flag from messages in the selected mailbox on the Imap server identified by specified message set.
		/// </summary>
		/// <param name="messageSet">A message set representing the messages in the selected mailbox to set the flags.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="UndeleteMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, Object userState = null) {
			// Passing OnUndeleteMessageCompleted as the callback routes completion through the
			// virtual raiser. That lets a subclass override see it, and the
			// UndeleteMessageCompleted event fires only for these callback-less overloads.
			return UndeleteMessageAsync(messageSet, OnUndeleteMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flag from the message with the specified unique identifier in the selected mailbox.
		/// </summary>
		/// <param name="uniqueId">The unique message identifier of message to remove the deleted flag.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(String uniqueId, AsyncCompletedEventHandler callback, Object userState = null) {
			// The string goes through ImapMessageSet.Parse before the set-based overload, so its
			// null check applies to the parsed result.
			return UndeleteMessageAsync(ImapMessageSet.Parse(uniqueId), callback, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flag from the message with the specified unique identifier in the selected mailbox.
		/// </summary>
		/// <param name="uniqueId">The unique message identifier of message to remove the deleted flag.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="UndeleteMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(String uniqueId, Object userState = null) {
			return UndeleteMessageAsync(uniqueId, OnUndeleteMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flag from the message with the specified message index in the selected mailbox on the Imap server.
		/// </summary>
		/// <param name="messageInboxIndex">The index of message to remove the deleted flag.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(Int32 messageInboxIndex, AsyncCompletedEventHandler callback, Object userState = null) {
			// The index is turned into a single-message set. The command then runs like any other
			// set-based undelete.
			return UndeleteMessageAsync(ImapMessageSet.Parse(messageInboxIndex), callback, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flag from the message with the specified message index in the selected mailbox on the Imap server.
		/// </summary>
		/// <param name="messageInboxIndex">The index of message to remove the deleted flag.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="UndeleteMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(Int32 messageInboxIndex, Object userState = null) {
			return UndeleteMessageAsync(messageInboxIndex, OnUndeleteMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flags msg_data_items from all valid messages in the selected mailbox, whether or not they have been marked for deletion. Call the GetRemainingReferences method to get the remaining references of messages that are not removed the deleted flag.
		/// </summary>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(AsyncCompletedEventHandler callback, Object userState = null) {
			// ImapMessageSet.All targets every message in the selected mailbox, whether or not it
			// is currently flagged Deleted.
			return UndeleteMessageAsync(ImapMessageSet.All, callback, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flags msg_data_items from all valid messages in the selected mailbox, whether or not they have been marked for deletion. Call the GetRemainingReferences method to get the remaining references of messages that are not removed the deleted flag.
		/// </summary>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="UndeleteMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync(Object userState) {
			// A plain Object argument binds here rather than to the callback overload, so the
			// state reaches the UndeleteMessageCompleted handlers.
			return UndeleteMessageAsync(OnUndeleteMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to remove the deleted flags msg_data_items from all valid messages in the selected mailbox, whether or not they have been marked for deletion. Call the GetRemainingReferences method to get the remaining references of messages that are not removed the deleted flag.
		/// </summary>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task UndeleteMessageAsync() {
			// The method group converts to AsyncCompletedEventHandler, so this picks the callback
			// overload with userState left at null. It does not pick the Object-only overload.
			return UndeleteMessageAsync(OnUndeleteMessageCompleted);
		}

		/// <summary>
		/// Downloads a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <returns>The actual number of bytes received from the Imap server. The return value does not corresponds to the bytes downloaded from the remote offset specified, it is the actual bytes downloaded not counting the initial set of already downloaded bytes.</returns>
		public Int64 DownloadMessage(Int32 messageInboxIndex, Stream output, Int64 remoteOffset, Int32 length) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			// Only the offset is range-checked. The length passes through unchecked, and -1 is
			// documented as "everything from the offset on".
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// Here the stream is written by the caller's own thread. The caller keeps ownership of
			// the stream, and no code here closes it.
			return DownloadMessageInternal(messageInboxIndex, output, remoteOffset, length);
		}

		/// <summary>
		/// Downloads a message having the specified UID in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <returns>The actual number of bytes received from the Imap server. The return value does not corresponds to the bytes downloaded from the remote offset specified, it is the actual bytes downloaded not counting the initial set of already downloaded bytes.</returns>
		public Int64 DownloadMessage(String uniqueId, Stream output, Int64 remoteOffset, Int32 length) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			return DownloadMessageInternal(uniqueId, output, remoteOffset, length);
		}

		/// <summary>
		/// Downloads a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <returns>The number of bytes received from the Imap server for the message downloaded.</returns>
		public Int64 DownloadMessage(Int32 messageInboxIndex, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			// Offset -1L and length -1 together ask for the whole message. The public offset check
			// rejects negatives, so -1L reaches the internal download only through these
			// full-message overloads.
			return DownloadMessageInternal(messageInboxIndex, output, -1L, -1);
		}

		/// <summary>
		/// Downloads a message having the specified UID from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <returns>The number of bytes received from the Imap server for the message downloaded.</returns>
		public Int64 DownloadMessage(String uniqueId, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			return DownloadMessageInternal(uniqueId, output, -1L, -1);
		}

		/// <summary>
		/// Downloads a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <returns>The actual number of bytes received from the Imap server. The return value does not corresponds to the bytes downloaded from the remote offset specified, it is the actual bytes downloaded not counting the initial set of already downloaded bytes.</returns>
		public Int64 DownloadMessage(Int32 messageInboxIndex, String fileName, Int64 remoteOffset, Int32 length) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// The file overloads validate the message index before calling the internal download.
			// The stream overloads leave that to the internal path.
			ImapMessageSet.Validate(messageInboxIndex);
			// The file name goes to the internal download as a string, so opening and writing the
			// file happens there.
			return DownloadMessageInternal(messageInboxIndex, fileName, remoteOffset, length);
		}

		/// <summary>
		/// Downloads a message having the specified UID in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <returns>The actual number of bytes received from the Imap server. The return value does not corresponds to the bytes downloaded from the remote offset specified, it is the actual bytes downloaded not counting the initial set of already downloaded bytes.</returns>
		public Int64 DownloadMessage(String uniqueId, String fileName, Int64 remoteOffset, Int32 length) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// The uid is validated after the file-name checks, so a bad file name is reported
			// first.
			ImapMessageSet.Validate(uniqueId);
			return DownloadMessageInternal(uniqueId, fileName, remoteOffset, length);
		}

		/// <summary>
		/// Downloads a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <returns>The number of bytes received from the Imap server for the message downloaded.</returns>
		public Int64 DownloadMessage(Int32 messageInboxIndex, String fileName) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(messageInboxIndex);
			// The same -1L and -1 pair as in the stream overloads requests the full message.
			return DownloadMessageInternal(messageInboxIndex, fileName, -1L, -1);
		}

		/// <summary>
		/// Downloads a message having the specified UID from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <returns>The number of bytes received from the Imap server for the message downloaded.</returns>
		public Int64 DownloadMessage(String uniqueId, String fileName) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(uniqueId);
			return DownloadMessageInternal(uniqueId, fileName, -1L, -1);
		}

		private ImapFetchTarget GetFetchTarget(Int32 messageInboxIndex) {
			// This forwards unchanged, so index-based and uid-based fetch targets are built the
			// same way.
			return CreateFetchTarget(messageInboxIndex);
		}

		private ImapFetchTarget GetFetchTarget(String uniqueId) {
			return CreateFetchTarget(uniqueId);
		}

		/// <summary>
		/// Downloads a message from the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download and return as a MailMessage instance.</param>
		/// <returns>A MailMessage instance representing the downloaded message.</returns>
		public MailMessage DownloadMailMessage(Int32 messageInboxIndex) {
			return DownloadMailMessageInternal(messageInboxIndex);
		}

		/// <summary>
		/// Downloads a message from the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download and return as a MailMessage instance.</param>
		/// <returns>A MailMessage instance representing the downloaded message.</returns>
		public MailMessage DownloadMailMessage(String uniqueId) {
			return DownloadMailMessageInternal(uniqueId);
		}

		/// <summary>
		/// Downloads a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <returns>The actual number of bytes downloaded from the specified position.</returns>
		public Int64 DownloadMessageHeaders(Int32 messageInboxIndex, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}

			// Headers are always fetched whole. There is no offset or length form, and the
			// returned count covers only the header bytes.
			return DownloadMessageHeadersInternal(messageInboxIndex, output);
		}

		/// <summary>
		/// Downloads a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <returns>The actual number of bytes downloaded from the specified position.</returns>
		public Int64 DownloadMessageHeaders(String uniqueId, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}

			return DownloadMessageHeadersInternal(uniqueId, output);
		}

		/// <summary>
		/// Downloads a message part from the selected mailbox from an Imap server and returns it as a <see cref="System.Byte"/> array.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="partId">The part id of the message to be downloaded.</param>
		/// <returns>A <see cref="System.Byte"/> array containing the data of the message part requested.</returns>
		public Byte[] DownloadMessagePart(Int32 messageInboxIndex, String partId) {
			// A null stream with false asks the shared part download to return the data as a byte
			// array instead of writing it out.
			return DownloadMessagePart(ImapMessageSet.Parse(messageInboxIndex), partId, null, false);
		}

		/// <summary>
		/// Downloads a message part from the selected mailbox from an Imap server and returns it as a <see cref="System.Byte"/> array.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="partId">The part id of the message to be downloaded.</param>
		/// <returns>A <see cref="System.Byte"/> array containing the data of the message part requested.</returns>
		public Byte[] DownloadMessagePart(String uniqueId, String partId) {
			return DownloadMessagePart(ImapMessageSet.Parse(uniqueId), partId, null, false);
		}

		/// <summary>
		/// Downloads a message part from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="partId">The part id of the message to be downloaded.</param>
		/// <param name="output">The stream that is used to write the downloaded message part.</param>
		public void DownloadMessagePart(Int32 messageInboxIndex, String partId, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			// Passing true with the caller's stream makes the shared part download write into the
			// stream, so no array is returned.
			DownloadMessagePart(ImapMessageSet.Parse(messageInboxIndex), partId, output, true);
		}

		/// <summary>
		/// Downloads a message part from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="partId">The part id of the message to be downloaded.</param>
		/// <param name="output">The stream that is used to write the downloaded message part.</param>
		public void DownloadMessagePart(String uniqueId, String partId, Stream output) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			DownloadMessagePart(ImapMessageSet.Parse(uniqueId), partId, output, true);
		}

		/// <summary>
		/// Downloads the specified envelope parts of a message having the specified position in the selected mailbox from an Imap server and parses it as an another MailMessage instance.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download the message body.</param>
		/// <param name="parts">The select one or more envelope parts of the message to download.</param>
		/// <returns>An ImapMessage instance that is parsed from the returned data of the message specified.</returns>
		public ImapMessage DownloadImapMessage(Int32 messageInboxIndex, ImapEnvelopeParts parts) {
			return DownloadImapMessageInternal(messageInboxIndex, parts);
		}

		/// <summary>
		/// Downloads the specified envelope parts of a message having the specified UID in the selected mailbox from an Imap server and parses it as an another MailMessage instance.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download the message body.</param>
		/// <param name="parts">The select one or more envelope parts of the message to download.</param>
		/// <returns>An ImapMessage instance that is parsed from the returned data of the message specified.</returns>
		public ImapMessage DownloadImapMessage(String uniqueId, ImapEnvelopeParts parts) {
			return DownloadImapMessageInternal(uniqueId, parts);
		}

		/// <summary>
		/// Event that will be raised when an asynchronous DownloadMessageAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DownloadMessageAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Int64> DownloadMessageCompleted {
			add { aa += value; }
			remove { aa -= value; }
		}

		/// <summary>
		/// Raises the DownloadMessageCompleted event. This method can also be used by subclasses.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnDownloadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e) {
			// The handler is read once into a local, so a concurrent unsubscribe cannot turn it
			// null between the test and the call.
			var handler = aa;

			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, Stream output, Int64 remoteOffset, Int32 length, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// The argument checks run synchronously before RunAsync. Bad input therefore throws
			// straight to the caller instead of surfacing through the returned task or the
			// completion callback.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageToStream, messageInboxIndex, output, remoteOffset, length);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, Stream output, Int64 remoteOffset, Int32 length, Object userState = null) {
			// This uses the virtual raiser as the callback, so DownloadMessageCompleted fires only
			// for the overloads that take no callback.
			return DownloadMessageAsync(messageInboxIndex, output, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, Stream output, Int64 remoteOffset, Int32 length, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// Uid-based downloads use the ById command variant. The worker tells index from uid by
			// the command, not by the argument type.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageByIdToStream, uniqueId, output, remoteOffset, length);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, Stream output, Int64 remoteOffset, Int32 length, Object userState = null) {
			return DownloadMessageAsync(uniqueId, output, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			// The worker gets the same -1L and -1 full-message pair as the synchronous overload.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageToStream, messageInboxIndex, output, -1L, -1);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, Stream output, Object userState = null) {
			return DownloadMessageAsync(messageInboxIndex, output, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageByIdToStream, uniqueId, output, -1L, -1);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream that is used to write the downloaded message.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, Stream output, Object userState = null) {
			return DownloadMessageAsync(uniqueId, output, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, String fileName, Int64 remoteOffset, Int32 length, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			ImapMessageSet.Validate(messageInboxIndex);
			// The index and the file name are checked on the caller's thread. Only the transfer
			// itself runs in the background.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageToFile, messageInboxIndex, fileName, remoteOffset, length);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, String fileName, Int64 remoteOffset, Int32 length, Object userState = null) {
			return DownloadMessageAsync(messageInboxIndex, fileName, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, String fileName, Int64 remoteOffset, Int32 length, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0) {
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			ImapMessageSet.Validate(uniqueId);
			// The arguments go to the worker in the order id, target, offset, length, and the
			// worker reads them by that position.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageByIdToFile, uniqueId, fileName, remoteOffset, length);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="remoteOffset">The byte offset of the message to download. Using this method it is possible to resume a partially downloaded message providing the Imap server supports partial message fetch.</param>
		/// <param name="length">The length (in bytes) of the message to download. Pass -1 to download all bytes from the specified remote offset.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, String fileName, Int64 remoteOffset, Int32 length, Object userState = null) {
			return DownloadMessageAsync(uniqueId, fileName, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, String fileName, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(messageInboxIndex);
			// Full-message file download: -1L offset and -1 length.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageToFile, messageInboxIndex, fileName, -1L, -1);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(Int32 messageInboxIndex, String fileName, Object userState = null) {
			return DownloadMessageAsync(messageInboxIndex, fileName, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, String fileName, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(uniqueId);
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageByIdToFile, uniqueId, fileName, -1L, -1);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and saves it into a file.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="fileName">A string that contains the name of the file in the local file system, where the message will be saved.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageAsync(String uniqueId, String fileName, Object userState = null) {
			return DownloadMessageAsync(uniqueId, fileName, OnDownloadMessageCompleted, userState);
		}

		/// <summary>
		/// Event that will be raised when an asynchronous DownloadMailMessageAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DownloadMailMessageAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<MailMessage> DownloadMailMessageCompleted {
			add { ab += value; }
			remove { ab -= value; }
		}

		/// <summary>
		/// Raises the DownloadMailMessageCompleted event. This method can also be used by subclasses.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnDownloadMailMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<MailMessage> e) {
			// Copying the delegate keeps the null test and the call consistent even when handlers
			// change on another thread.
			var handler = ab;

			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download and return as a MailMessage instance.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<MailMessage> DownloadMailMessageAsync(Int32 messageInboxIndex, ExtendedAsyncCompletedEventHandler<MailMessage> callback, Object userState = null) {
			// The index is passed to the worker as given, with no checks here. The parsed
			// MailMessage comes back as the task result and in the completion arguments.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMailMessage, messageInboxIndex);
		}

		/// <summary>
		/// Begins to download a message having the specified position in the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download and return as a MailMessage instance.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMailMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<MailMessage> DownloadMailMessageAsync(Int32 messageInboxIndex, Object userState = null) {
			return DownloadMailMessageAsync(messageInboxIndex, OnDownloadMailMessageCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download and return as a MailMessage instance.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<MailMessage> DownloadMailMessageAsync(String uniqueId, ExtendedAsyncCompletedEventHandler<MailMessage> callback, Object userState = null) {
			// The ById variant of the command marks the argument as a uid.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMailMessageById, uniqueId);
		}

		/// <summary>
		/// Begins to download a message having the specified UID in the selected mailbox from an Imap server and parses it as a MailMessage instance.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download and return as a MailMessage instance.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMailMessageCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<MailMessage> DownloadMailMessageAsync(String uniqueId, Object userState = null) {
			return DownloadMailMessageAsync(uniqueId, OnDownloadMailMessageCompleted, userState);
		}

		/// <summary>
		/// Event that will be raised when an asynchronous DownloadMessageHeadersAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DownloadMessageHeadersAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Int64> DownloadMessageHeadersCompleted {
			add { ac += value; }
			remove { ac -= value; }
		}

		/// <summary>
		/// Raises the DownloadMessageHeadersCompleted event. This method can also be used by subclasses.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnDownloadMessageHeadersCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e) {
			// Reading the field once keeps the null check and the invocation on the same delegate.
			var handler = ac;

			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Begins to download a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageHeadersAsync(Int32 messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}

			// The same stream checks as the synchronous headers download run before the work is
			// queued.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageHeaders, messageInboxIndex, output);
		}

		/// <summary>
		/// Begins to download a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="messageInboxIndex">The index of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageHeadersCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageHeadersAsync(Int32 messageInboxIndex, Stream output, Object userState = null) {
			return DownloadMessageHeadersAsync(messageInboxIndex, output, OnDownloadMessageHeadersCompleted, userState);
		}

		/// <summary>
		/// Begins to download a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <param name="callback">A method that will be called when this asynchronous operation is completed.</param>
		/// <param name="userState">A user supplied object that will be supplied to the callback method.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task<Int64> DownloadMessageHeadersAsync(String uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite) {
				throw new IOException("Stream is not writable.");
			}

			// The uid form uses the ById headers command. The stream belongs to the caller for the
			// whole operation.
			return RunAsync(callback, userState, Imap_DoWork, ImapCommand.DownloadMessageHeadersById, uniqueId, output);
		}

		/// <summary>
		/// Begins to download a message headers from the selected mailbox from an Imap server and stores it in a stream.
		/// </summary>
		/// <param name="uniqueId">The unique id of the message to download.</param>
		/// <param name="output">The stream to store the downloaded message headers.</param>
		/// <param name="userState">A user supplied object that will be supplied to the handler of the <see cref="DownloadMessageHeadersCompleted"/> event when the operation is completed.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		public Task DownloadMessageHeadersAsync(String uniqueId, Stream output, Object userState = null) {
			// This overload's declared return type is Task, so the byte count is read from the
			// completion arguments or by casting to Task<Int64>.
			return DownloadMessageHeadersAsync(uniqueId, output, OnDownloadMessageHeadersCompleted, userState);
		}

		/// <summary>
		/// Event that will be raised when an asynchronous DownloadMessagePartAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DownloadMessagePartAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Object> DownloadMessagePartCompleted {
			// The result type is Object because a part download yields either a byte array or
			// nothing when it writes to a stream.
			add { ad += value; }
			remove { ad -= value; }
		}
	}
}
