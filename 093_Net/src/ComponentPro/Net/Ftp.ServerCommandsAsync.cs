/*
 * Exposes the FTP client's asynchronous operations in the event-based style. Each XAsync overload
 * that takes only its own arguments and an optional userState forwards to a sibling overload,
 * supplying the matching protected OnXCompleted method as the handler to call on completion, and
 * returns that overload's Task. Each completion event keeps its subscribers in a private delegate
 * field, and the raising method reads that field once into a local before testing it for null.
 * Every event except ListItemReceived updates its field with a compare-and-swap retry loop, so
 * concurrent subscribers do not overwrite one another. The events for command responses, state
 * changes, listing items and certificates have only subscribe and unsubscribe accessors in this
 * file.
 */
using System;
namespace ComponentPro.Net {
    public partial class Ftp : global::ComponentPro.IO.FileSystem, global::ComponentPro.Diagnostics.ITraceSource, global::ComponentPro.IO.IRemoteFileSystem, global::ComponentPro.IO.IFileSystem, global::System.IDisposable {
        /// <summary>
        /// Raises the disconnect-completion subscribers held in ci. Copying the field into a local
        /// first means that if another thread removes the last handler between the null test and
        /// the call, the local still holds the list seen at the read, so no NullReferenceException
        /// can occur. The three attributes hide this member from the property grid and from editor
        /// completion, and exclude it from designer serialization; they change nothing at run time.
        /// An override that does not call the base method stops subscribers from being notified
        /// through this path.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDisconnectCompleted(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e) { var handler = ci; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// userState defaults to null and is handed on unchanged together with
        /// OnDisconnectCompleted. The returned Task is whatever the callback-taking overload
        /// returns, so a caller can await it, subscribe to the completion event, or do both.
        /// </summary>
        public global::System.Threading.Tasks.Task DisconnectAsync(object userState = null) {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous FlushAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous FlushAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> FlushCompleted {
            // Lock-free subscribe: take a snapshot of cj, build a new combined delegate from it,
            // and publish the result only if cj still holds that snapshot. CompareExchange returns
            // the value cj actually held, so a mismatch means another thread changed the list in
            // between, and the loop retries on that newer list instead of overwriting it.
            add {
                // Holds null while nobody is subscribed. Delegate.Combine(null, value) then yields
                // value itself, so the first subscriber needs no special case.
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> previous = cj;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> value2;

                do {
                    value2 = previous;
                    // Delegates are immutable, so Combine builds a new invocation list with value
                    // appended at the end and leaves value2 untouched. Adding the same handler
                    // twice lists it twice, and it then runs twice per completion. If value is
                    // null, value2 comes back unchanged.
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse>) global::System.Delegate.Combine(value2, value);

                    // Example: threads A and B both read cj as null. B's exchange stores hB and
                    // returns null, so B leaves the loop. A's exchange then finds hB instead of
                    // null, stores nothing and returns hB. A loops again with value2 = hB and ends
                    // with the list hB followed by hA.
                    previous = global::System.Threading.Interlocked.CompareExchange(ref cj, newValue, value2);
                } while (previous != value2);
            }
            // Same retry loop as add, but it builds the new list with Delegate.Remove. Because the
            // new list is built from the latest snapshot, a handler that another thread adds
            // during the removal is kept.
            remove {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> previous = cj;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> value2;

                do {
                    value2 = previous;
                    // Remove drops the last occurrence of value from the list. If value is absent
                    // or null, the list comes back unchanged and the exchange stores the same
                    // reference again. Removing the only remaining handler leaves cj null, which
                    // the raising method treats as having no subscribers.
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse>) global::System.Delegate.Remove(value2, value);

                    // Exit condition: CompareExchange returned value2, which means cj still
                    // matched the snapshot and newValue has been stored.
                    previous = global::System.Threading.Interlocked.CompareExchange(ref cj, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Raises FlushCompleted with args that are generic over FtpResponse. The sender is passed
        /// through as given rather than fixed to this instance, so a caller or subclass that
        /// invokes this method directly decides what handlers see as the sender.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnFlushCompleted(object sender, global::ComponentPro.ExtendedAsyncCompletedEventArgs<global::ComponentPro.Net.FtpResponse> e) { var handler = cj; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// timeout is forwarded untouched; this wrapper does not check its range or unit. The
        /// returned Task is non-generic, even though the FlushCompleted args carry an FtpResponse,
        /// so the typed result reaches callers only through the event.
        /// </summary>
        public global::System.Threading.Tasks.Task FlushAsync(int timeout, object userState = null) {
            return FlushAsync(timeout, OnFlushCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::System.ComponentModel.AsyncCompletedEventHandler UpgradeConnectionCompleted {
            // This event uses the plain AsyncCompletedEventHandler, so subscribers receive only
            // the error, cancellation flag and userState, with no typed result. Its subscribers
            // live in f, and the add and remove accessors follow the same compare-and-swap loop as
            // FlushCompleted.
            add {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = f;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref f, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = f;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref f, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Reads f once. With no subscribers, the completion is not reported through this event. If
        /// one handler throws, later handlers in the multicast list are not called, because
        /// invoking a multicast delegate stops at the first exception.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUpgradeConnectionCompleted(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e) { var handler = f; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Wrapper that hands OnUpgradeConnectionCompleted to the callback-taking overload. The
        /// non-generic Task matches the untyped completion args above.
        /// </summary>
        public global::System.Threading.Tasks.Task UpgradeConnectionAsync(object userState = null) {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous GetSystemNameAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> GetSystemNameCompleted {
            // This event is typed with string, matching the Task<string> that GetSystemNameAsync
            // returns. Its subscriptions are held in ck and updated with the same compare-and-swap
            // loop.
            add {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = ck;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref ck, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = ck;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref ck, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Because this method is protected virtual, a derived class can override it to inspect e
        /// before calling the base method. An override that skips the base call leaves
        /// GetSystemNameCompleted subscribers unnotified.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnGetSystemNameCompleted(object sender, global::ComponentPro.ExtendedAsyncCompletedEventArgs<global::System.String> e) { var handler = ck; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Only userState is passed in; the string result arrives both through the returned
        /// Task&lt;string&gt; and through the completion event.
        /// </summary>
        public global::System.Threading.Tasks.Task<global::System.String> GetSystemNameAsync(object userState = null) {
            return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> UploadUniqueFileCompleted {
            // Both UploadUniqueFileAsync overloads below report through this one event and its
            // field cl. A handler therefore cannot tell from the event alone which overload
            // started the upload, and giving each call a distinct userState is one way to
            // distinguish them.
            add {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = cl;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cl, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = cl;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cl, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Raises UploadUniqueFileCompleted from cl, using the same local-copy null test as the
        /// other raising methods.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadUniqueFileCompleted(object sender, global::ComponentPro.ExtendedAsyncCompletedEventArgs<global::System.String> e) { var handler = cl; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Stream overload: sourceStream is forwarded exactly as given, with no null check, seeking
        /// or disposal in this wrapper. The caller keeps ownership of the stream as far as this
        /// code is concerned.
        /// </summary>
        public global::System.Threading.Tasks.Task<global::System.String> UploadUniqueFileAsync(global::System.IO.Stream sourceStream, object userState = null) {
            return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
        }
        /// <summary>
        /// Path overload: forwards localPath in the same way. Its Task&lt;string&gt; and completion
        /// event are the same as those of the stream overload.
        /// </summary>
        public global::System.Threading.Tasks.Task<global::System.String> UploadUniqueFileAsync(string localPath, object userState = null) {
            return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous ReadResponseAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> ReadResponseCompleted {
            // Subscriptions for read-response completion live in cm. The args type is generic over
            // FtpResponse, the same type as the Task result of ReadResponseAsync.
            add {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> previous = cm;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cm, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> previous = cm;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::ComponentPro.Net.FtpResponse>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cm, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Passes e straight through without reading or checking it, so whatever args the
        /// completing overload builds, including a null, reach the handlers unchanged.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnReadResponseCompleted(object sender, global::ComponentPro.ExtendedAsyncCompletedEventArgs<global::ComponentPro.Net.FtpResponse> e) { var handler = cm; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Unlike FlushAsync, this wrapper returns a Task that carries the FtpResponse itself, so
        /// awaiting callers get the same value the event args are typed over.
        /// </summary>
        public global::System.Threading.Tasks.Task<global::ComponentPro.Net.FtpResponse> ReadResponseAsync(object userState = null) {
            return ReadResponseAsync(OnReadResponseCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous SendCommandAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::System.ComponentModel.AsyncCompletedEventHandler SendCommandCompleted {
            // Subscriptions for send-command completion live in g. The args are the untyped
            // AsyncCompletedEventArgs, so this event carries no server reply; ReadResponseAsync is
            // the member here whose result is an FtpResponse.
            add {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = g;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref g, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = g;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref g, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Same read-once, null-test and invoke sequence as the other raising methods, applied to
        /// g.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnSendCommandCompleted(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e) { var handler = g; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// command is forwarded unchanged; this wrapper does no trimming, validation or line-ending
        /// handling. The non-generic Task only signals completion or failure.
        /// </summary>
        public global::System.Threading.Tasks.Task SendCommandAsync(string command, object userState = null) {
            return SendCommandAsync(command, OnSendCommandCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous ReinitializeAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::System.ComponentModel.AsyncCompletedEventHandler ReinitializeCompleted {
            // Subscriptions for reinitialize completion live in h and are updated by the
            // compare-and-swap loop. The untyped handler means completion carries no result value.
            add {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = h;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref h, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = h;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref h, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Raises ReinitializeCompleted from h. With no subscribers the completion is not reported
        /// through this event, so callers that rely on the returned Task instead still observe it.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnReinitializeCompleted(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e) { var handler = h; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Forwards userState with OnReinitializeCompleted as the completion handler.
        /// </summary>
        public global::System.Threading.Tasks.Task ReinitializeAsync(object userState = null) {
            return ReinitializeAsync(OnReinitializeCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous SiteAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous SiteAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> SiteCompleted {
            // Subscriptions for site-command completion live in cn. The args are generic over
            // string, matching the Task<string> returned by SiteAsync.
            add {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = cn;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cn, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> previous = cn;
                global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> value2;

                do {
                    value2 = previous;
                    global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String> newValue = (global::ComponentPro.ExtendedAsyncCompletedEventHandler<global::System.String>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cn, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Raises SiteCompleted from cn. Being virtual, it is the single place where a subclass can
        /// intercept every completion of SiteAsync that reaches this method.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnSiteCompleted(object sender, global::ComponentPro.ExtendedAsyncCompletedEventArgs<global::System.String> e) { var handler = cn; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// command is forwarded unchanged, as in SendCommandAsync, but this wrapper's Task yields a
        /// string where SendCommandAsync yields none.
        /// </summary>
        public global::System.Threading.Tasks.Task<global::System.String> SiteAsync(string command, object userState = null) {
            return SiteAsync(command, OnSiteCompleted, userState);
        }
        /// <summary>
        /// Occurs when an asynchronous RemoteCopyAsync operation completes.
        /// </summary>
        [global::System.ComponentModel.Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public event global::System.ComponentModel.AsyncCompletedEventHandler RemoteCopyCompleted {
            // Subscriptions for remote-copy completion live in i. Only error, cancellation and
            // userState are reported, because the handler type is the untyped
            // AsyncCompletedEventHandler.
            add {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = i;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref i, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.ComponentModel.AsyncCompletedEventHandler previous = i;
                global::System.ComponentModel.AsyncCompletedEventHandler value2;

                do {
                    value2 = previous;
                    global::System.ComponentModel.AsyncCompletedEventHandler newValue = (global::System.ComponentModel.AsyncCompletedEventHandler) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref i, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Raises RemoteCopyCompleted from i for this instance only.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        protected virtual void OnRemoteCopyCompleted(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e) { var handler = i; if (handler != null) handler(sender, e);  }
        /// <summary>
        /// Takes a second Ftp instance as the destination and forwards it with both paths
        /// unchanged. The completion handler passed is this instance's OnRemoteCopyCompleted, not
        /// destinationFtpServer's, so handlers subscribed on the destination's RemoteCopyCompleted
        /// are not wired in by this wrapper.
        /// </summary>
        public global::System.Threading.Tasks.Task RemoteCopyAsync(global::ComponentPro.Net.Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState = null) {
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, OnRemoteCopyCompleted, userState);
        }
        /// <summary>
        /// Standard EventHandler&lt;T&gt; event whose subscribers live in co, using the same
        /// compare-and-swap add and remove loops as the completion events. This file declares only
        /// its accessors.
        /// </summary>
        public event global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> CommandResponse {
            add {
                global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> previous = co;
                global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref co, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> previous = co;
                global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Net.CommandResponseEventArgs>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref co, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// State-change subscribers live in cp. The args type comes from the generic remote file
        /// system namespace, not the FTP-specific one, and the accessors use the same retry loop.
        /// </summary>
        public event global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> StateChanged {
            add {
                global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> previous = cp;
                global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cp, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> previous = cp;
                global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.IO.RemoteFileSystemStateChangedEventArgs>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cp, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// These accessors update cq with plain += and -=, a single read, combine and write rather
        /// than the compare-and-swap retry loop used by every other event here. Duplicate and
        /// absent handlers behave as with Delegate.Combine and Delegate.Remove.
        /// </summary>
        public event global::System.EventHandler<global::ComponentPro.Net.FtpListItemReceivedEventArgs> ListItemReceived {
            add {
                // Appends value to the list in cq; a null value leaves it unchanged.
                cq += value;
            }
            remove {
                // Drops the last occurrence of value; if value is not subscribed, cq keeps its
                // list.
                cq -= value;
            }
        }
        /// <summary>
        /// Certificate-received subscribers live in cr, and the same compare-and-swap loop keeps
        /// concurrent subscriptions from overwriting one another.
        /// </summary>
        public event global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> CertificateReceived {
            add {
                global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> previous = cr;
                global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cr, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> previous = cr;
                global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Security.CertificateReceivedEventArgs>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cr, newValue, value2);
                } while (previous != value2);
            }
        }
        /// <summary>
        /// Certificate-required subscribers live in cs. The accessors follow the same retry
        /// pattern, so removing one handler never discards another that was added at the same
        /// moment.
        /// </summary>
        public event global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> CertificateRequired {
            add {
                global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> previous = cs;
                global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs>) global::System.Delegate.Combine(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cs, newValue, value2);
                } while (previous != value2);
            }
            remove {
                global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> previous = cs;
                global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> value2;

                do {
                    value2 = previous;
                    global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs> newValue = (global::System.EventHandler<global::ComponentPro.Security.CertificateRequiredEventArgs>) global::System.Delegate.Remove(value2, value);

                    previous = global::System.Threading.Interlocked.CompareExchange(ref cs, newValue, value2);
                } while (previous != value2);
            }
        }
    }
}
