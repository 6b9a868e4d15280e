using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace ComponentPro.Net.Mail {
  public partial class Imap: Component, IAsyncOperationOwner {
    
    /// <summary>
    /// Downloads the specified message part for the message having the specified message inbox index and saves the message part data to the output stream.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="output">The output stream where to save the message part data.</param>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="System.IO.IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public void DownloadMessagePart(int messageInboxIndex, string partId, Stream output) {
      // The checks run on the calling thread, so a null or read-only stream fails here before any
      // request is sent to the server.
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // The index is converted to a message set first, so the shared part-download routine
      // receives the same kind of argument whether the caller used an inbox index or a unique id.
      DownloadMessagePartCore(ImapMessageSet.FromSingle(messageInboxIndex), partId, output, true);
    }
    
    /// <summary>
    /// Downloads the specified message part for the message having the specified message unique id and saves the message part data to the output stream.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="output">The output stream where to save the message part data.</param>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="System.IO.IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public void DownloadMessagePart(string uniqueId, string partId, Stream output) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // Same routine and arguments as the index overload; only the message set is built from the
      // unique id.
      DownloadMessagePartCore(ImapMessageSet.FromSingle(uniqueId), partId, output, true);
    }
    
    /// <summary>
    /// Downloads the header fields of the message having the specified message inbox index.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value specifying what header fields to download.</param>
    /// <returns>The header fields of the message, deserialized into an <see cref="ImapMessage"/> object.</returns>
    public ImapMessage DownloadImapMessage(int messageInboxIndex, ImapEnvelopeParts parts) {
      // Both header-download overloads hand the value straight through with no argument checks of
      // their own.
      return GetMessageInfoCore(messageInboxIndex, parts);
    }
    
    /// <summary>
    /// Downloads the header fields of the message having the specified unique id.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value specifying what header fields to download.</param>
    /// <returns>The header fields of the message, deserialized into an <see cref="ImapMessage"/> object.</returns>
    public ImapMessage DownloadImapMessage(string uniqueId, ImapEnvelopeParts parts) {
      return GetMessageInfoCore(uniqueId, parts);
    }
    
    /// <summary>
    /// Occurs when an asynchronous <see cref="DownloadMessage(int, IO.Stream, long, int)"/> operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DownloadMessageAsync operation completes.")]
    public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageCompleted {
      // Lock-free subscribe: build a new combined delegate from a snapshot and publish it only if
      // the field still holds that snapshot. If another thread changed the field in between,
      // CompareExchange returns the newer value and the loop retries with it, so no concurrent
      // subscription is lost.
      add {
        // Start from the current field value; each retry replaces this with whatever
        // CompareExchange found.
        ExtendedAsyncCompletedEventHandler<long> comparand = longCompletedHandler1;
        ExtendedAsyncCompletedEventHandler<long> handler2;
        do {
          handler2 = comparand;
          // Delegates are immutable, so Combine returns a new list and leaves the snapshot
          // untouched for the comparison below.
          ExtendedAsyncCompletedEventHandler<long> value2 = ((ExtendedAsyncCompletedEventHandler<long>)(Delegate.Combine(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref longCompletedHandler1, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
      // Unsubscribe uses the same compare-and-swap retry as add. Removing a handler that was never
      // added leaves the list unchanged, and the first swap then succeeds.
      remove {
        ExtendedAsyncCompletedEventHandler<long> comparand = longCompletedHandler1;
        ExtendedAsyncCompletedEventHandler<long> handler2;
        do {
          handler2 = comparand;
          // Remove yields null once the last handler is gone, and the raise method checks for
          // that.
          ExtendedAsyncCompletedEventHandler<long> value2 = ((ExtendedAsyncCompletedEventHandler<long>)(Delegate.Remove(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref longCompletedHandler1, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
    }
    
    /// <summary>
    /// Raises the <see cref="DownloadMessageCompleted"/> event when an async operation completes.
    /// </summary>
    protected virtual void OnDownloadMessageCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<long> e) {
      // Copy the field to a local before testing it. A concurrent unsubscribe can set the field to
      // null between the test and the call, but the local keeps the list that was tested.
      ExtendedAsyncCompletedEventHandler<long> handler2 = longCompletedHandler1;
      if ((object)(handler2) != null)
        handler2(sender, e);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessage(int, System.IO.Stream, long, int)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="output">The output stream where to save the message data.</param>
    /// <param name="remoteOffset">The remote file stream position to be used for downloading the file.</param>
    /// <param name="length">The number of bytes to download.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="remoteOffset"/> is negative.</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      // Stream and offset checks run synchronously, so invalid arguments throw from this call
      // rather than surfacing through the returned task or the callback.
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // Only the offset's sign is checked here; length is passed through as given.
      if (remoteOffset < 0)
        throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
      // The integer selects which download routine the shared async runner performs. Index-based
      // and unique-id-based message downloads use different codes (25 and 26), so keep each code
      // paired with its argument layout.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 25, new object[] { messageInboxIndex, output, remoteOffset, length });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length, object userState) {
      // Overloads without an explicit callback route completion through
      // OnDownloadMessageCompleted, which is how DownloadMessageCompleted gets raised. Overloads
      // that take a callback use that callback instead.
      return DownloadMessageAsync(messageInboxIndex, output, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output, long remoteOffset, int length) {
      return DownloadMessageAsync(messageInboxIndex, output, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessage(string, System.IO.Stream, long, int)"/> method.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="output">The output stream where to save the message data.</param>
    /// <param name="remoteOffset">The remote file stream position to be used for downloading the file.</param>
    /// <param name="length">The number of bytes to download.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="remoteOffset"/> is negative.</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      if (remoteOffset < 0)
        throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
      // Code 26 is the unique-id form of the stream download. Its argument array has the same
      // shape as code 25, with the id in the first slot.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 26, new object[] { uniqueId, output, remoteOffset, length });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length, object userState) {
      return DownloadMessageAsync(uniqueId, output, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output, long remoteOffset, int length) {
      return DownloadMessageAsync(uniqueId, output, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // The whole-message overload passes -1 for both offset and length. The public range
      // overloads reject a negative offset, so -1 can reach the routine only from these
      // whole-message overloads.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 25, new object[] { messageInboxIndex, output, -1L, -1 });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output, object userState) {
      return DownloadMessageAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, Stream output) {
      return DownloadMessageAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // Unique-id whole-message form: code 26 with the same -1 offset and length values as the
      // index form.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 26, new object[] { uniqueId, output, -1L, -1 });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output, object userState) {
      return DownloadMessageAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, IO.Stream, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, Stream output) {
      return DownloadMessageAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessage(int, string, long, int)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="fileName">The path to the file where to save the downloaded message data.</param>
    /// <param name="remoteOffset">The remote file stream position to be used for downloading the file.</param>
    /// <param name="length">The number of bytes to download.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="ArgumentException">Argument is an empty string.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="remoteOffset"/> is negative.</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      // Null and empty file names are rejected separately so each case gets its own exception
      // type.
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      else if (fileName.Length == 0)
        throw new ArgumentException("Argument cannot be empty.", "fileName");
      if (remoteOffset < 0)
        throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
      // This call runs before the work is queued, so anything it throws reaches the caller
      // directly instead of the task.
      ImapMessageSet.Validate(messageInboxIndex);
      // File-target downloads use codes 27 (index) and 28 (unique id), distinct from the stream
      // codes 25 and 26, because the second argument here is a path, not a stream.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 27, new object[] { messageInboxIndex, fileName, remoteOffset, length });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length, object userState) {
      return DownloadMessageAsync(messageInboxIndex, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName, long remoteOffset, int length) {
      return DownloadMessageAsync(messageInboxIndex, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessage(string, string, long, int)"/> method.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="fileName">The path to the file where to save the downloaded message data.</param>
    /// <param name="remoteOffset">The remote file stream position to be used for downloading the file.</param>
    /// <param name="length">The number of bytes to download.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="ArgumentException">Argument is an empty string.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="remoteOffset"/> is negative.</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      else if (fileName.Length == 0)
        throw new ArgumentException("Argument cannot be empty.", "fileName");
      if (remoteOffset < 0)
        throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
      // As in the index form, this call on the unique id happens synchronously before the
      // operation is queued.
      ImapMessageSet.Validate(uniqueId);
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 28, new object[] { uniqueId, fileName, remoteOffset, length });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length, object userState) {
      return DownloadMessageAsync(uniqueId, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length) {
      return DownloadMessageAsync(uniqueId, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      else if (fileName.Length == 0)
        throw new ArgumentException("Argument cannot be empty.", "fileName");
      ImapMessageSet.Validate(messageInboxIndex);
      // Whole-message file download: the same -1 offset and length convention as the stream
      // overloads.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 27, new object[] { messageInboxIndex, fileName, -1L, -1 });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName, object userState) {
      return DownloadMessageAsync(messageInboxIndex, fileName, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(int messageInboxIndex, string fileName) {
      return DownloadMessageAsync(messageInboxIndex, fileName, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      else if (fileName.Length == 0)
        throw new ArgumentException("Argument cannot be empty.", "fileName");
      ImapMessageSet.Validate(uniqueId);
      // The unique-id whole-message file download uses code 28 with -1 for offset and length.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 28, new object[] { uniqueId, fileName, -1L, -1 });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName, object userState) {
      return DownloadMessageAsync(uniqueId, fileName, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageAsync(int, string, long, int)">DownloadMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageAsync(string uniqueId, string fileName) {
      return DownloadMessageAsync(uniqueId, fileName, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageCompleted), null);
    }
    
    /// <summary>
    /// Occurs when an asynchronous <see cref="DownloadMailMessage(int)"/> operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DownloadMailMessageAsync operation completes.")]
    public event ExtendedAsyncCompletedEventHandler<MailMessage> DownloadMailMessageCompleted {
      // Same compare-and-swap subscription loop as DownloadMessageCompleted, applied to the field
      // backing DownloadMailMessageCompleted.
      add {
        ExtendedAsyncCompletedEventHandler<MailMessage> comparand = mailMessageCompletedHandler;
        ExtendedAsyncCompletedEventHandler<MailMessage> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<MailMessage> value2 = ((ExtendedAsyncCompletedEventHandler<MailMessage>)(Delegate.Combine(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<MailMessage>>(ref mailMessageCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
      remove {
        ExtendedAsyncCompletedEventHandler<MailMessage> comparand = mailMessageCompletedHandler;
        ExtendedAsyncCompletedEventHandler<MailMessage> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<MailMessage> value2 = ((ExtendedAsyncCompletedEventHandler<MailMessage>)(Delegate.Remove(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<MailMessage>>(ref mailMessageCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
    }
    
    /// <summary>
    /// Raises the <see cref="DownloadMailMessageCompleted"/> event when an async operation completes.
    /// </summary>
    protected virtual void OnDownloadMailMessageCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<MailMessage> e) {
      // Local copy guards against a concurrent unsubscribe clearing the field between the null
      // test and the invocation.
      ExtendedAsyncCompletedEventHandler<MailMessage> handler2 = mailMessageCompletedHandler;
      if ((object)(handler2) != null)
        handler2(sender, e);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMailMessage(int)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(int messageInboxIndex, ExtendedAsyncCompletedEventHandler<MailMessage> callback, object userState) {
      // Mail-message downloads take no stream or file and do no argument checks here. Index and
      // unique id use codes 29 and 30.
      return AsyncHelper.RunAsync<MailMessage>(this, callback, userState, InvokeAsyncMethod, 29, new object[] { messageInboxIndex });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMailMessageAsync(int, ExtendedAsyncCompletedEventHandler{MailMessage}, object)">DownloadMailMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(int messageInboxIndex, object userState) {
      return DownloadMailMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MailMessage>(OnDownloadMailMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMailMessageAsync(int, ExtendedAsyncCompletedEventHandler{MailMessage}, object)">DownloadMailMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(int messageInboxIndex) {
      return DownloadMailMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MailMessage>(OnDownloadMailMessageCompleted), null);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMailMessageAsync(int, ExtendedAsyncCompletedEventHandler{MailMessage}, object)">DownloadMailMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(string uniqueId, ExtendedAsyncCompletedEventHandler<MailMessage> callback, object userState) {
      return AsyncHelper.RunAsync<MailMessage>(this, callback, userState, InvokeAsyncMethod, 30, new object[] { uniqueId });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMailMessageAsync(int, ExtendedAsyncCompletedEventHandler{MailMessage}, object)">DownloadMailMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(string uniqueId, object userState) {
      return DownloadMailMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MailMessage>(OnDownloadMailMessageCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMailMessageAsync(int, ExtendedAsyncCompletedEventHandler{MailMessage}, object)">DownloadMailMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<MailMessage> DownloadMailMessageAsync(string uniqueId) {
      return DownloadMailMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MailMessage>(OnDownloadMailMessageCompleted), null);
    }
    
    /// <summary>
    /// Occurs when an asynchronous <see cref="DownloadMessageHeaders(int, IO.Stream)"/> operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DownloadMessageHeadersAsync operation completes.")]
    public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageHeadersCompleted {
      // Same lock-free add and remove pattern as the other completion events.
      add {
        ExtendedAsyncCompletedEventHandler<long> comparand = longCompletedHandler2;
        ExtendedAsyncCompletedEventHandler<long> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<long> value2 = ((ExtendedAsyncCompletedEventHandler<long>)(Delegate.Combine(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref longCompletedHandler2, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
      remove {
        ExtendedAsyncCompletedEventHandler<long> comparand = longCompletedHandler2;
        ExtendedAsyncCompletedEventHandler<long> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<long> value2 = ((ExtendedAsyncCompletedEventHandler<long>)(Delegate.Remove(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref longCompletedHandler2, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
    }
    
    /// <summary>
    /// Raises the <see cref="DownloadMessageHeadersCompleted"/> event when an async operation completes.
    /// </summary>
    protected virtual void OnDownloadMessageHeadersCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<long> e) {
      // Snapshot taken before the null test for the same race reason as the other raise methods.
      ExtendedAsyncCompletedEventHandler<long> handler2 = longCompletedHandler2;
      if ((object)(handler2) != null)
        handler2(sender, e);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessageHeaders(int, System.IO.Stream)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="output">The output stream where to save the message data.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      // Header downloads to a stream validate the stream like the full-message overloads but take
      // no offset or length.
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // Codes 31 (index) and 32 (unique id) carry just the message reference and the stream.
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 31, new object[] { messageInboxIndex, output });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageHeadersAsync(int, IO.Stream, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageHeadersAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output, object userState) {
      return DownloadMessageHeadersAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageHeadersCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageHeadersAsync(int, IO.Stream, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageHeadersAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output) {
      return DownloadMessageHeadersAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageHeadersCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessageHeaders(string, System.IO.Stream)"/> method.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="output">The output stream where to save the message data.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public System.Threading.Tasks.Task<long> DownloadMessageHeadersAsync(string uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      return AsyncHelper.RunAsync<long>(this, callback, userState, InvokeAsyncMethod, 32, new object[] { uniqueId, output });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageHeadersAsync(string, IO.Stream, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageHeadersAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task DownloadMessageHeadersAsync(string uniqueId, Stream output, object userState) {
      return DownloadMessageHeadersAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageHeadersCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessageHeadersAsync(string, IO.Stream, ExtendedAsyncCompletedEventHandler{long}, object)">DownloadMessageHeadersAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<long> DownloadMessageHeadersAsync(string uniqueId, Stream output) {
      return DownloadMessageHeadersAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadMessageHeadersCompleted), null);
    }
    
    /// <summary>
    /// Occurs when an asynchronous <see cref="DownloadMessagePart(int, string, IO.Stream)"/> operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DownloadMessagePartAsync operation completes.")]
    public event ExtendedAsyncCompletedEventHandler<object> DownloadMessagePartCompleted {
      // Same compare-and-swap subscription loop. This event's result type is object because part
      // downloads complete with either no data (stream target) or an in-memory result.
      add {
        ExtendedAsyncCompletedEventHandler<object> comparand = objectCompletedHandler;
        ExtendedAsyncCompletedEventHandler<object> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<object> value2 = ((ExtendedAsyncCompletedEventHandler<object>)(Delegate.Combine(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<object>>(ref objectCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
      remove {
        ExtendedAsyncCompletedEventHandler<object> comparand = objectCompletedHandler;
        ExtendedAsyncCompletedEventHandler<object> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<object> value2 = ((ExtendedAsyncCompletedEventHandler<object>)(Delegate.Remove(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<object>>(ref objectCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
    }
    
    /// <summary>
    /// Raises the <see cref="DownloadMessagePartCompleted"/> event when an async operation completes.
    /// </summary>
    protected virtual void OnDownloadMessagePartCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<object> e) {
      // Local copy prevents a null dereference if the last handler is removed concurrently.
      ExtendedAsyncCompletedEventHandler<object> handler2 = objectCompletedHandler;
      if ((object)(handler2) != null)
        handler2(sender, e);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessagePart(int, string, System.IO.Stream)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="output">The output stream where to save the message part data.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output, ExtendedAsyncCompletedEventHandler<object> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // All part downloads share code 33 for both index and unique id, because the id is already
      // wrapped into a message set before queuing. The trailing true marks the form that writes to
      // the supplied stream.
      return AsyncHelper.RunAsync<object>(this, callback, userState, InvokeAsyncMethod, 33, new object[] { ImapMessageSet.FromSingle(messageInboxIndex), partId, output, true });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(int, string, System.IO.Stream, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output, object userState) {
      return DownloadMessagePartAsync(messageInboxIndex, partId, output, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(int, string, System.IO.Stream, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output) {
      return DownloadMessagePartAsync(messageInboxIndex, partId, output, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessagePart(string, string, System.IO.Stream)"/> method.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="output">The output stream where to save the message part data.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentNullException">Argument is null.</exception>
    /// <exception cref="IOException">An I/O operation exception occurs (for instance, the specified destination stream is not opened for writing).</exception>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(string uniqueId, string partId, Stream output, ExtendedAsyncCompletedEventHandler<object> callback, object userState) {
      if ((object)output == null)
        throw new ArgumentNullException("output");
      if (!output.CanWrite)
        throw new IOException("Stream is not writable.");
      // Same code 33 as the index form; only the message-set construction differs.
      return AsyncHelper.RunAsync<object>(this, callback, userState, InvokeAsyncMethod, 33, new object[] { ImapMessageSet.FromSingle(uniqueId), partId, output, true });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(string, string, System.IO.Stream, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(string uniqueId, string partId, Stream output, object userState) {
      return DownloadMessagePartAsync(uniqueId, partId, output, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(string, string, System.IO.Stream, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task DownloadMessagePartAsync(string uniqueId, string partId, Stream output) {
      return DownloadMessagePartAsync(uniqueId, partId, output, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessagePart(int, string, System.IO.Stream)"/> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(int messageInboxIndex, string partId, ExtendedAsyncCompletedEventHandler<object> callback, object userState) {
      // In-memory variant: no stream is passed and the flag is false, which distinguishes it from
      // the stream form under the same code 33. There is no stream to validate, so no argument
      // checks occur here.
      return AsyncHelper.RunAsync<object>(this, callback, userState, InvokeAsyncMethod, 33, new object[] { ImapMessageSet.FromSingle(messageInboxIndex), partId, null, false });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(int, string, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(int messageInboxIndex, string partId, object userState) {
      return DownloadMessagePartAsync(messageInboxIndex, partId, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(int, string, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(int messageInboxIndex, string partId) {
      return DownloadMessagePartAsync(messageInboxIndex, partId, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), null);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadMessagePart(string, string, System.IO.Stream)"/> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    /// <param name="uniqueId">The unique identifier of the message to download.</param>
    /// <param name="partId">The part identifier (obtained from a previous request execution).</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(string uniqueId, string partId, ExtendedAsyncCompletedEventHandler<object> callback, object userState) {
      // Unique-id in-memory part download: null stream and false flag, matching the index form.
      return AsyncHelper.RunAsync<object>(this, callback, userState, InvokeAsyncMethod, 33, new object[] { ImapMessageSet.FromSingle(uniqueId), partId, null, false });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(string, string, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(string uniqueId, string partId, object userState) {
      return DownloadMessagePartAsync(uniqueId, partId, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), userState);
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadMessagePartAsync(string, string, ExtendedAsyncCompletedEventHandler{object}, object)">DownloadMessagePartAsync</see> method. 
    /// This method downloads the message part in memory and provides a byte array object in the <see cref="AsyncCompletedEventArgs.Result"/> property of the event argument.
    /// If the message part is large, this method might consume a lot of memory and thus result in performance penalties.
    /// </summary>
    public System.Threading.Tasks.Task<object> DownloadMessagePartAsync(string uniqueId, string partId) {
      return DownloadMessagePartAsync(uniqueId, partId, new ExtendedAsyncCompletedEventHandler<object>(OnDownloadMessagePartCompleted), null);
    }
    
    /// <summary>
    /// Occurs when an asynchronous <see cref="DownloadImapMessage(int, ImapEnvelopeParts)"/> operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DownloadImapMessageAsync operation completes.")]
    public event ExtendedAsyncCompletedEventHandler<ImapMessage> DownloadImapMessageCompleted {
      // Same lock-free subscription loop for DownloadImapMessageCompleted.
      add {
        ExtendedAsyncCompletedEventHandler<ImapMessage> comparand = imapMessageCompletedHandler;
        ExtendedAsyncCompletedEventHandler<ImapMessage> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<ImapMessage> value2 = ((ExtendedAsyncCompletedEventHandler<ImapMessage>)(Delegate.Combine(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<ImapMessage>>(ref imapMessageCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
      remove {
        ExtendedAsyncCompletedEventHandler<ImapMessage> comparand = imapMessageCompletedHandler;
        ExtendedAsyncCompletedEventHandler<ImapMessage> handler2;
        do {
          handler2 = comparand;
          ExtendedAsyncCompletedEventHandler<ImapMessage> value2 = ((ExtendedAsyncCompletedEventHandler<ImapMessage>)(Delegate.Remove(handler2, value)));
          comparand = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<ImapMessage>>(ref imapMessageCompletedHandler, value2, handler2);
        }
        while (((object)(comparand) != (object)(handler2)));
      }
    }
    
    /// <summary>
    /// Raises the <see cref="DownloadImapMessageCompleted"/> event when an async operation completes.
    /// </summary>
    protected virtual void OnDownloadImapMessageCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<ImapMessage> e) {
      // Snapshot before testing, as in the other raise methods.
      ExtendedAsyncCompletedEventHandler<ImapMessage> handler2 = imapMessageCompletedHandler;
      if ((object)(handler2) != null)
        handler2(sender, e);
    }
    
    /// <summary>
    /// Executes the asynchronous version of the <see cref="DownloadImapMessage(int, ImapEnvelopeParts)"/> method.
    /// </summary>
    /// <param name="messageInboxIndex">The zero-based numeric index of the message on the Inbox mailbox.</param>
    /// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value specifying what header fields to download.</param>
    /// <param name="callback">The delegate to call when the asynchronous operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completed.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task{T}">Task</see> that represents the asynchronous operation.</returns>
    public System.Threading.Tasks.Task<ImapMessage> DownloadImapMessageAsync(int messageInboxIndex, ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessage> callback, object userState) {
      // Header-to-object download uses code 34 and passes the requested parts through unchecked.
      return AsyncHelper.RunAsync<ImapMessage>(this, callback, userState, InvokeAsyncMethod, 34, new object[] { messageInboxIndex, parts });
    }
    
    /// <summary>
    /// An overloaded <see cref="DownloadImapMessageAsync(int, ImapEnvelopeParts, ExtendedAsyncCompletedEventHandler{ImapMessage}, object)">DownloadImapMessageAsync</see> method.
    /// </summary>
    public System.Threading.Tasks.Task<ImapMessage> DownloadImapMessageAsync(int messageInboxIndex, ImapEnvelopeParts parts, object userState) {
      return DownloadImapMessageAsync(messageInboxIndex, parts, new ExtendedAsyncCompletedEventHandler<ImapMessage>(OnDownloadImapMessageCompleted), userState);
    }
  }
}
