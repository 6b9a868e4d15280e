using System;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Collections;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Mail.Headers;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Implements <b>Internet Message Access Protocol</b> (<b>IMAP</b>) to be
	/// used by a <b>Windows</b> or a web application to access and manage e-mail
	/// messages in an IMAP server.
	/// </summary>
	public partial class Imap
	{
		/// <summary>
		/// Starts an asynchronous upload of a raw message to the server.
		/// </summary>
		public ExtendedAsyncResult<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, object userState)
		{
			// Overloads without a callback pass OnUploadRawMessageCompleted, so the result is
			// reported through that method rather than directly to the caller.
			return UploadRawMessageAsync(folder, input, flags, internalDate, keywords, OnUploadRawMessageCompleted, userState);
		}
		/// <summary>
		/// Starts an asynchronous upload of a raw message to the server.
		/// </summary>
		public ExtendedAsyncResult<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords)
		{
			return UploadRawMessageAsync(folder, input, flags, internalDate, keywords, OnUploadRawMessageCompleted, null);
		}
		/// <summary>
		/// Starts an asynchronous upload of a raw message to the server.
		/// </summary>
		public ExtendedAsyncResult<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// The (string[]) cast picks the overload that takes keywords, so null means no
			// keywords rather than a null callback.
			return UploadRawMessageAsync(folder, input, flags, internalDate, (string[])null, callback, userState);
		}
		/// <summary>
		/// Starts an asynchronous upload of a raw message to the server.
		/// </summary>
		public ExtendedAsyncResult<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, object userState)
		{
			return UploadRawMessageAsync(folder, input, flags, internalDate, (string[])null, OnUploadRawMessageCompleted, userState);
		}
		/// <summary>
		/// Starts an asynchronous upload of a raw message to the server.
		/// </summary>
		public ExtendedAsyncResult<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
		{
			return UploadRawMessageAsync(folder, input, flags, internalDate, (string[])null, OnUploadRawMessageCompleted, null);
		}
		/// <summary>
		/// Occurs when an asynchronous upload operation finishes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<string> UploadMessageCompleted;
		/// <summary>
		/// Raises (fires) the <see cref="UploadMessageCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// Sender of the event.
		/// </param>
		/// <param name="e">
		/// Arguments with the event data.
		/// </param>
		protected virtual void OnUploadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// With no handlers attached the completion is silently dropped. The event field is
			// read twice, so a handler removed on another thread between the test and the call can
			// leave it null.
			if (UploadMessageCompleted != null)
				UploadMessageCompleted(sender, e);
		}
		/// <summary>
		/// Starts an asynchronous upload of a message to the server.
		/// </summary>
		/// <param name="folder">
		/// Destination folder name of the message to upload in the server.
		/// </param>
		/// <param name="flags">
		/// Optional flags to set in the server for the uploaded message. Use
		/// <see cref="ImapMessageFlags.None"/> to set no flags.
		/// </param>
		/// <param name="keywords">
		/// Optional keyword(s) to assign to the uploaded message. Use
		/// <b>null</b> to set no keywords.
		/// </param>
		/// <param name="callback">
		/// The delegate to be called when the operation is completed.
		/// </param>
		/// <param name="userState">
		/// Optional user data to be stored by the operation and be available
		/// inside the completion callback.
		/// </param>
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// Folder checks run on the calling thread, so a null or empty folder throws at once
			// and never reaches the callback.
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			// A null message is rejected before StartAsync; any other content error surfaces
			// later, in the completion.
			if(message == null)
				throw new ArgumentNullException("message");
			// The number 22 picks the MailMessage upload route inside RunSync, and the arguments
			// after it are passed on in this order. Each upload and download overload family uses
			// its own number (22 to 29), so changing a number or reordering the arguments here
			// must be matched in RunSync.
			return AsyncMethod.StartAsync<string>(this, callback, userState, RunSync, 22, folder, message, flags, keywords);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, object userState)
		{
			// The short overloads route completion through OnUploadMessageCompleted, which raises
			// UploadMessageCompleted, so callers without a delegate must subscribe to that event
			// to see the result.
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// A null keywords value is passed on to mean that no keywords are set on the stored
			// message.
			return UploadMessageAsync(folder, message, flags, null, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// ImapMessageFlags.None stores the message with no flags set.
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message, object userState)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MailMessage message)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, OnUploadMessageCompleted, null);
		}
		/// <summary>
		/// Starts an asynchronous upload of a message to the server.
		/// </summary>
		/// <param name="folder">
		/// Destination folder name of the message to upload in the server.
		/// </param>
		/// <param name="flags">
		/// Optional flags to set in the server for the uploaded message. Use
		/// <see cref="ImapMessageFlags.None"/> to set no flags.
		/// </param>
		/// <param name="keywords">
		/// Optional keyword(s) to assign to the uploaded message. Use
		/// <b>null</b> to set no keywords.
		/// </param>
		/// <param name="callback">
		/// The delegate to be called when the operation is completed.
		/// </param>
		/// <param name="userState">
		/// Optional user data to be stored by the operation and be available
		/// inside the completion callback.
		/// </param>
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			if(message == null)
				throw new ArgumentNullException("message");
			// Route 23 is the MimeMessage upload, with the same argument order as the MailMessage
			// route (folder, message, flags, keywords).
			return AsyncMethod.StartAsync<string>(this, callback, userState, RunSync, 23, folder, message, flags, keywords);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, message, flags, null, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message, object userState)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, MimeMessage message)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, OnUploadMessageCompleted, null);
		}
		/// <summary>
		/// Starts an asynchronous upload of a message to the server.
		/// </summary>
		/// <param name="folder">
		/// Destination folder name of the message to upload in the server.
		/// </param>
		/// <param name="flags">
		/// Optional flags to set in the server for the uploaded message. Use
		/// <see cref="ImapMessageFlags.None"/> to set no flags.
		/// </param>
		/// <param name="keywords">
		/// Optional keyword(s) to assign to the uploaded message. Use
		/// <b>null</b> to set no keywords.
		/// </param>
		/// <param name="callback">
		/// The delegate to be called when the operation is completed.
		/// </param>
		/// <param name="userState">
		/// Optional user data to be stored by the operation and be available
		/// inside the completion callback.
		/// </param>
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			// Only the folder is checked here. The from, to, subject and body values go to route
			// 24 as given, even when null or empty.
			return AsyncMethod.StartAsync<string>(this, callback, userState, RunSync, 24, folder, from, to, subject, body, flags, keywords);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, from, to, subject, body, flags, keywords, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, from, to, subject, body, flags, keywords, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// A null keywords value means no keywords are set; the flags are passed through
			// unchanged.
			return UploadMessageAsync(folder, from, to, subject, body, flags, null, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, from, to, subject, body, flags, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, from, to, subject, body, flags, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, from, to, subject, body, ImapMessageFlags.None, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, object userState)
		{
			return UploadMessageAsync(folder, from, to, subject, body, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string from, string to, string subject, string body)
		{
			return UploadMessageAsync(folder, from, to, subject, body, OnUploadMessageCompleted, null);
		}
		/// <summary>
		/// Starts an asynchronous upload of a message to the server.
		/// </summary>
		/// <param name="folder">
		/// Destination folder name of the message to upload in the server.
		/// </param>
		/// <param name="flags">
		/// Optional flags to set in the server for the uploaded message. Use
		/// <see cref="ImapMessageFlags.None"/> to set no flags.
		/// </param>
		/// <param name="keywords">
		/// Optional keyword(s) to assign to the uploaded message. Use
		/// <b>null</b> to set no keywords.
		/// </param>
		/// <param name="callback">
		/// The delegate to be called when the operation is completed.
		/// </param>
		/// <param name="userState">
		/// Optional user data to be stored by the operation and be available
		/// inside the completion callback.
		/// </param>
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			if(input == null)
				throw new ArgumentNullException("input");
			// Route 25 uploads the message from the stream. The stream is checked only for null
			// here; whether it can be read is not tested before the background work starts.
			return AsyncMethod.StartAsync<string>(this, callback, userState, RunSync, 25, folder, input, flags, keywords);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, input, flags, keywords, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, input, flags, keywords, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, input, flags, null, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, input, flags, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, input, flags, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, input, ImapMessageFlags.None, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input, object userState)
		{
			// This passes through the callback overload, which fills in ImapMessageFlags.None and
			// null keywords.
			return UploadMessageAsync(folder, input, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, Stream input)
		{
			return UploadMessageAsync(folder, input, OnUploadMessageCompleted, null);
		}
		/// <summary>
		/// Starts an asynchronous upload of a message to the server.
		/// </summary>
		/// <param name="folder">
		/// Destination folder name of the message to upload in the server.
		/// </param>
		/// <param name="flags">
		/// Optional flags to set in the server for the uploaded message. Use
		/// <see cref="ImapMessageFlags.None"/> to set no flags.
		/// </param>
		/// <param name="keywords">
		/// Optional keyword(s) to assign to the uploaded message. Use
		/// <b>null</b> to set no keywords.
		/// </param>
		/// <param name="callback">
		/// The delegate to be called when the operation is completed.
		/// </param>
		/// <param name="userState">
		/// Optional user data to be stored by the operation and be available
		/// inside the completion callback.
		/// </param>
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
			if(folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			if(path == null)
				throw new ArgumentNullException("path");
			// Route 26 uploads from a file path. A null path is rejected, but an empty path is
			// not, and no check is made that the file exists before the background work starts.
			return AsyncMethod.StartAsync<string>(this, callback, userState, RunSync, 26, folder, path, flags, keywords);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, path, flags, keywords, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, path, flags, keywords, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, path, flags, null, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, path, flags, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, path, flags, OnUploadMessageCompleted, null);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, path, ImapMessageFlags.None, callback, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path, object userState)
		{
			// This passes through the callback overload, which fills in ImapMessageFlags.None and
			// null keywords.
			return UploadMessageAsync(folder, path, OnUploadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<string> UploadMessageAsync(string folder, string path)
		{
			return UploadMessageAsync(folder, path, OnUploadMessageCompleted, null);
		}
		/// <summary>
		/// Occurs when an asynchronous download operation finishes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageCompleted;
		/// <summary>
		/// Raises (fires) the <see cref="DownloadMessageCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// Sender of the event.
		/// </param>
		/// <param name="e">
		/// Arguments with the event data.
		/// </param>
		protected virtual void OnDownloadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// With no handlers attached the completion is silently dropped. The event field is
			// read twice, so a handler removed on another thread between the test and the call can
			// leave it null.
			if (DownloadMessageCompleted != null)
				DownloadMessageCompleted(sender, e);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if(output == null)
				throw new ArgumentNullException("output");
			// A stream that cannot be written is rejected on the calling thread, before any server
			// work starts, so such a failure is thrown here and is not reported through the
			// completion callback.
			if(!output.CanWrite)
				throw new IOException("Stream is not writable.");
			// A negative offset is rejected here, but length has no check, so a negative length
			// reaches route 27 unchanged.
			if(remoteOffset < 0)
				throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");
			// Route 27 downloads by message index. The index is passed unchecked, unlike in the
			// file overload.
			return AsyncMethod.StartAsync<long>(this, callback, userState, RunSync, 27, messageInboxIndex, output, remoteOffset, length);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length, object userState)
		{
			// Completion goes to OnDownloadMessageCompleted, which raises
			// DownloadMessageCompleted; the result type is long.
			return DownloadMessageAsync(messageInboxIndex, output, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length)
		{
			return DownloadMessageAsync(messageInboxIndex, output, remoteOffset, length, OnDownloadMessageCompleted, null);
		}
		/// <summary>
		/// This overload takes a unique id instead of an index and uses route 28. It has the same
		/// output and offset checks as the index version.
		/// </summary>
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if(output == null)
				throw new ArgumentNullException("output");
			if(!output.CanWrite)
				throw new IOException("Stream is not writable.");
			// A uniqueId is not checked for null or empty here and goes to route 28 unchanged.
			if(remoteOffset < 0)
				throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");
			return AsyncMethod.StartAsync<long>(this, callback, userState, RunSync, 28, uniqueId, output, remoteOffset, length);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length, object userState)
		{
			return DownloadMessageAsync(uniqueId, output, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length)
		{
			return DownloadMessageAsync(uniqueId, output, remoteOffset, length, OnDownloadMessageCompleted, null);
		}
		/// <summary>
		/// Whole-message download to a stream: it has only the output checks, since no offset is
		/// given.
		/// </summary>
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if(output == null)
				throw new ArgumentNullException("output");
			if(!output.CanWrite)
				throw new IOException("Stream is not writable.");
			// No offset or length was given, so -1L and -1 are passed in their place, taking the
			// same RunSync route (27) as the ranged overload. The ranged overload rejects a
			// negative offset before starting, so a caller can never pass -1 for the offset
			// through it.
			return AsyncMethod.StartAsync<long>(this, callback, userState, RunSync, 27, messageInboxIndex, output, -1L, -1);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output, object userState)
		{
			return DownloadMessageAsync(messageInboxIndex, output, OnDownloadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, Stream output)
		{
			return DownloadMessageAsync(messageInboxIndex, output, OnDownloadMessageCompleted, null);
		}
		/// <summary>
		/// Whole-message download to a stream by unique id, checked the same way as the index
		/// version.
		/// </summary>
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if(output == null)
				throw new ArgumentNullException("output");
			if(!output.CanWrite)
				throw new IOException("Stream is not writable.");
			// No offset or length was given, so -1L and -1 are passed here, as in the index
			// overload. This shares RunSync route 28 with the ranged unique-id overload.
			return AsyncMethod.StartAsync<long>(this, callback, userState, RunSync, 28, uniqueId, output, -1L, -1);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output, object userState)
		{
			return DownloadMessageAsync(uniqueId, output, OnDownloadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, Stream output)
		{
			return DownloadMessageAsync(uniqueId, output, OnDownloadMessageCompleted, null);
		}
		/// <summary>
		/// Download to a file; an empty file name is rejected as well as a null one.
		/// </summary>
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			if(fileName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			// A negative offset is rejected here, as in the stream overloads; length is passed on
			// unchecked.
			if(remoteOffset < 0)
				throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");
			// Only the file-name overload checks the message index before starting; the stream
			// overloads pass the index through unchecked. An index that
			// ImapMessageIdCollection.Validate rejects therefore fails here, on the calling
			// thread, and no background work is started.
			ImapMessageIdCollection.Validate(messageInboxIndex);
			// Route 29 is used only for download to a file. The file is named by path and is not
			// opened here, so opening or creating it happens in the background.
			return AsyncMethod.StartAsync<long>(this, callback, userState, RunSync, 29, messageInboxIndex, fileName, remoteOffset, length);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length, object userState)
		{
			// Completion goes to OnDownloadMessageCompleted unless a callback is given.
			return DownloadMessageAsync(messageInboxIndex, fileName, remoteOffset, length, OnDownloadMessageCompleted, userState);
		}
		public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length)
		{
			return DownloadMessageAsync(messageInboxIndex, fileName, remoteOffset, length, OnDownloadMessageCompleted, null);
		}
	}
}
