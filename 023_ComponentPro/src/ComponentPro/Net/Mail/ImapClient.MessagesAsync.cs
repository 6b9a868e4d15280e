namespace ComponentPro.Net.Mail
{
    using System;
    using System.ComponentModel;
    using System.IO;

    using ComponentPro;

    public partial class ImapClient : System.ComponentModel.Component
    {

        #region Events & event triggers

        [Description(
             "Occurs after a BeginDeleteMessage call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> DeleteMessageCompleted
        {
            // All completion events store their handlers in short private fields and raise them
            // only through the matching On...Completed method. Each event must keep its own field,
            // or one operation's completion would fire another operation's handlers.
            add { this.t += value; }
            remove { this.t -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginDeleteMessage operation.
        /// </summary>
        protected virtual void OnDeleteMessageCompleted(IAsyncResult asyncResult)
        {
            // The null test and the later call each read the field again, so a handler removed on
            // another thread between them can leave the delegate null when it is invoked.
            if (this.t != null)
            {
                if (this.c_FPC != null)
                {
                    // When a synchronizing object is set, the handler is queued on its thread and
                    // this method returns without waiting, so the completion callback can finish
                    // before any handler runs. Without a synchronizing object the handlers run on
                    // whichever thread completes the operation.
                    this.c_FPC.BeginInvoke(this.t, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.t(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// The set must not be null. This overload and the ones below it pass the set to the
        /// deletion entry and return at once with the IAsyncResult that EndDeleteMessage expects.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(ImapMessageIdSet messageSet, AsyncCallback callback, Object state)
        {
            // Parameter validation
            if (messageSet == null) throw new System.ArgumentNullException("messageSet");
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.DeleteMessageBySet, new object[] { messageSet }));
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(ImapMessageIdSet messageSet, Object state)
        {
            // Passing the On...Completed method as the callback is what makes the completion event
            // fire. Overloads that take an explicit callback do not raise the event unless that
            // callback calls the method.
            return BeginDeleteMessage(messageSet, this.OnDeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(ImapMessageIdSet messageSet)
        {
            return BeginDeleteMessage(messageSet, this.OnDeleteMessageCompleted, null);
        }

        /// <summary>
        /// The sequence number is checked before anything is queued, so a bad value throws here on
        /// the calling thread and no operation starts.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(int sequenceNumber, AsyncCallback callback, Object state)
        {
            // Parameter validation
            ImapMessageIdSet.CheckSequenceNumber(sequenceNumber);
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.DeleteMessageBySequenceNumber, new object[] { sequenceNumber }));
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(int,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(int sequenceNumber, Object state)
        {
            return BeginDeleteMessage(sequenceNumber, this.OnDeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(int,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(int sequenceNumber)
        {
            return BeginDeleteMessage(sequenceNumber, this.OnDeleteMessageCompleted, null);
        }

        /// <summary>
        /// The unique id is checked before anything is queued, so a malformed id never reaches the
        /// background operation.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(string uniqueId, AsyncCallback callback, Object state)
        {
            // Parameter validation
            ImapMessageIdSet.CheckUniqueId(uniqueId);
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.DeleteMessageByUniqueId, new object[] { uniqueId }));
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(String,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(string uniqueId, Object state)
        {
            return BeginDeleteMessage(uniqueId, this.OnDeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginDeleteMessage(String,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeleteMessage(string uniqueId)
        {
            return BeginDeleteMessage(uniqueId, this.OnDeleteMessageCompleted, null);
        }

        public void EndDeleteMessage(IAsyncResult asyncResult)
        {
            // Every message-deletion overload is checked against the DeleteMessageBySet entry
            // here, including the sequence-number and unique-id forms, which start under their own
            // entries. Changing which entry a Begin call uses also changes which End call will
            // accept its result.
            this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.DeleteMessageBySet);
        }

        [Description(
             "Occurs after a BeginUndeleteMessage call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> UndeleteMessageCompleted
        {
            add { this.u += value; }
            remove { this.u -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginUndeleteMessage operation.
        /// </summary>
        protected virtual void OnUndeleteMessageCompleted(IAsyncResult asyncResult)
        {
            if (this.u != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.u, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.u(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// The set must not be null. Unlike the single-message forms, the set is not validated
        /// further here.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(ImapMessageIdSet messageSet, AsyncCallback callback, Object state)
        {
            // Parameter validation
            if (messageSet == null) throw new System.ArgumentNullException("messageSet");
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.UndeleteMessageBySet, new object[] { messageSet }));
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(ImapMessageIdSet messageSet, Object state)
        {
            return BeginUndeleteMessage(messageSet, this.OnUndeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(ImapMessageIdSet messageSet)
        {
            return BeginUndeleteMessage(messageSet, this.OnUndeleteMessageCompleted, null);
        }

        public IAsyncResult BeginUndeleteMessage(int sequenceNumber, AsyncCallback callback, Object state)
        {
            // Parameter validation
            ImapMessageIdSet.CheckSequenceNumber(sequenceNumber);
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.UndeleteMessageBySequenceNumber, new object[] { sequenceNumber }));
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(int,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(int sequenceNumber, Object state)
        {
            return BeginUndeleteMessage(sequenceNumber, this.OnUndeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(int,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(int sequenceNumber)
        {
            return BeginUndeleteMessage(sequenceNumber, this.OnUndeleteMessageCompleted, null);
        }

        public IAsyncResult BeginUndeleteMessage(string uniqueId, AsyncCallback callback, Object state)
        {
            // Parameter validation
            ImapMessageIdSet.CheckUniqueId(uniqueId);
            return (this.BeginInvoke(callback, state, global::ImapMethodTable.UndeleteMessageByUniqueId, new object[] { uniqueId }));
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(String,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(string uniqueId, Object state)
        {
            return BeginUndeleteMessage(uniqueId, this.OnUndeleteMessageCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginUndeleteMessage(String,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnUndeleteMessageCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginUndeleteMessage(string uniqueId)
        {
            return BeginUndeleteMessage(uniqueId, this.OnUndeleteMessageCompleted, null);
        }

        public void EndUndeleteMessage(IAsyncResult asyncResult)
        {
            // As with deletion, every undelete overload is checked against UndeleteMessageBySet,
            // although the sequence-number and unique-id forms start under their own entries.
            this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.UndeleteMessageBySet);
        }

        [Description(
             "Occurs after a BeginListMailboxes call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> ListMailboxesCompleted
        {
            add { this.v += value; }
            remove { this.v -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginListMailboxes operation.
        /// </summary>
        protected virtual void OnListMailboxesCompleted(IAsyncResult asyncResult)
        {
            if (this.v != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.v, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.v(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// None of the arguments is checked here. A null folder is passed through as it is, and the
        /// background entry decides what it means.
        /// </summary>
        public IAsyncResult BeginListMailboxes(string folder, bool subscribedOnly, bool recursive, AsyncCallback callback, Object state)
        {
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.ListMailboxes, new object[] { folder, subscribedOnly, recursive }));
        }

        /// <summary>
        /// See <see cref="BeginListMailboxes(String,Boolean,Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMailboxesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMailboxes(string folder, bool subscribedOnly, bool recursive, Object state)
        {
            return BeginListMailboxes(folder, subscribedOnly, recursive, this.OnListMailboxesCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginListMailboxes(String,Boolean,Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMailboxesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMailboxes(string folder, bool subscribedOnly, bool recursive)
        {
            return BeginListMailboxes(folder, subscribedOnly, recursive, this.OnListMailboxesCompleted, null);
        }

        public MailboxCollection EndListMailboxes(IAsyncResult asyncResult)
        {
            // The cast assumes the list entry produces a MailboxCollection. If another entry's
            // result were passed in, the cast would fail.
            return (MailboxCollection)this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.ListMailboxes);
        }

        [Description(
             "Occurs after a BeginSelect call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> SelectCompleted
        {
            add { this.w += value; }
            remove { this.w -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginSelect operation.
        /// </summary>
        protected virtual void OnSelectCompleted(IAsyncResult asyncResult)
        {
            if (this.w != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.w, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.w(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// The folder must be a non-empty string. A null folder and an empty folder throw different
        /// exception types, so callers can tell the two apart.
        /// </summary>
        public IAsyncResult BeginSelect(string folder, bool readOnly, AsyncCallback callback, Object state)
        {
            // Parameter validation
            if (folder == null) throw new ArgumentNullException("folder");
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.Select, new object[] { folder, readOnly }));
        }
        /// <summary>
        /// See <see cref="BeginSelect(String,Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnSelectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginSelect(string folder, bool readOnly, Object state)
        {
            return BeginSelect(folder, readOnly, this.OnSelectCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginSelect(String,Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnSelectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginSelect(string folder, bool readOnly)
        {
            return BeginSelect(folder, readOnly, this.OnSelectCompleted, null);
        }

        public void EndSelect(IAsyncResult asyncResult)
        {
            this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.Select);
        }

        [Description(
             "Occurs after a BeginDeselect call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> DeselectCompleted
        {
            add { this.z += value; }
            remove { this.z -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginDeselect operation.
        /// </summary>
        protected virtual void OnDeselectCompleted(IAsyncResult asyncResult)
        {
            if (this.z != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.z, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.z(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// This overload is the same as BeginDeselect(false, ...): deleted messages are not purged.
        /// </summary>
        public IAsyncResult BeginDeselect(AsyncCallback callback, Object state)
        {
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.Deselect, new object[] { false }));
        }
        /// <summary>
        /// See <see cref="BeginDeselect(AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeselectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeselect(Object state)
        {
            return BeginDeselect(this.OnDeselectCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginDeselect(AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeselectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeselect()
        {
            return BeginDeselect(this.OnDeselectCompleted, null);
        }
        /// <summary>
        /// When purgeDeleted is true, messages flagged as deleted are also purged as the folder is
        /// closed. When it is false, only the folder is closed.
        /// </summary>
        public IAsyncResult BeginDeselect(bool purgeDeleted, AsyncCallback callback, Object state)
        {
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.Deselect, new object[] { purgeDeleted }));
        }

        /// <summary>
        /// See <see cref="BeginDeselect(Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeselectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeselect(bool purgeDeleted, Object state)
        {
            return BeginDeselect(purgeDeleted, this.OnDeselectCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginDeselect(Boolean,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnDeselectCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginDeselect(bool purgeDeleted)
        {
            return BeginDeselect(purgeDeleted, this.OnDeselectCompleted, null);
        }

        public void EndDeselect(IAsyncResult asyncResult)
        {
            // Both deselect forms share one entry, so this End method accepts results from either
            // of them.
            this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.Deselect);
        }

        [Description(
             "Occurs after a BeginListMessages call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> ListMessagesCompleted
        {
            add { this.aa += value; }
            remove { this.aa -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginListMessages operation.
        /// </summary>
        protected virtual void OnListMessagesCompleted(IAsyncResult asyncResult)
        {
            if (this.aa != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.aa, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.aa(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        public ImapMessageCollection EndListMessages(IAsyncResult asyncResult)
        {
            // Both listing entries must be accepted here. The criteria overloads start under
            // ListMessagesWithCriteria, so whether this check also accepts them depends on how
            // CheckEndOfApmOperation matches entries.
            return (ImapMessageCollection)this.CheckEndOfApmOperation(asyncResult, global::ImapMethodTable.ListMessages);
        }

        /// <summary>
        /// The message set is not checked for null, unlike in the delete and undelete overloads.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts, AsyncCallback callback, Object state)
        {
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.ListMessages, new object[] { messageSet, parts }));
        }
        /// <summary>
        /// See <see cref="BeginListMessages(ImapMessageIdSet,EnvelopeParts,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts, Object state)
        {
            return BeginListMessages(messageSet, parts, this.OnListMessagesCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginListMessages(ImapMessageIdSet,EnvelopeParts,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts)
        {
            return BeginListMessages(messageSet, parts, this.OnListMessagesCompleted, null);
        }
        /// <summary>
        /// Starts to browse the envelopes of the given messages asynchronously.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, AsyncCallback callback, Object state)
        {
            // When no parts are given, only the envelope is requested.
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.ListMessages, new object[] { messageSet, EnvelopeParts.Envelope }));
        }
        /// <summary>
        /// See <see cref="BeginListMessages(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, Object state)
        {
            return BeginListMessages(messageSet, EnvelopeParts.Envelope, this.OnListMessagesCompleted,
                                     state);
        }
        /// <summary>
        /// See <see cref="BeginListMessages(ImapMessageIdSet,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet)
        {
            return BeginListMessages(messageSet, EnvelopeParts.Envelope, this.OnListMessagesCompleted, null);
        }
        /// <summary>
        /// Starts to browse <i>all</i> messages asynchronously in the mailbox on the IMAP server.
        /// </summary>
        public IAsyncResult BeginListMessages(AsyncCallback callback, Object state)
        {
            // When no message set is given, ImapMessageIdSet.All is used. An overload that takes a
            // set is not the same as one that takes no set.
            return BeginListMessages(ImapMessageIdSet.All, EnvelopeParts.Envelope, callback,
                                     state);
        }
        /// <summary>
        /// See <see cref="BeginListMessages(AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(Object state)
        {
            return BeginListMessages(this.OnListMessagesCompleted, state);
        }
        /// <summary>
        /// See <see cref="BeginListMessages(AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages()
        {
            return BeginListMessages(this.OnListMessagesCompleted, null);
        }
        /// <summary>
        /// Starts to browse selected parts of <i>all</i> messages asynchronously in the mailbox on the IMAP server.
        /// </summary>
        public IAsyncResult BeginListMessages(EnvelopeParts parts, AsyncCallback callback, Object state)
        {
            return BeginListMessages(ImapMessageIdSet.All, parts, callback, state);
        }
        /// <summary>
        /// See <see cref="BeginListMessages(EnvelopeParts,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(EnvelopeParts parts, Object state)
        {
            return BeginListMessages(parts, this.OnListMessagesCompleted, state);
        }

        /// <summary>
        /// See <see cref="BeginListMessages(EnvelopeParts,AsyncCallback,Object)"/>.
        /// Uses <see cref="OnListMessagesCompleted"/> as value for callback parameter.
        /// </summary>
        public IAsyncResult BeginListMessages(EnvelopeParts parts)
        {
            return BeginListMessages(parts, this.OnListMessagesCompleted, null);
        }

        /// <summary>
        /// The criteria array is passed through unchecked. Whether a null or empty array filters
        /// anything out is decided by the background entry.
        /// </summary>
        public IAsyncResult BeginListMessages(EnvelopeParts parts, ImapCriterion[] parameters, AsyncCallback callback, Object state)
        {
            return BeginListMessages(ImapMessageIdSet.All, parts, parameters, callback, state);
        }

        public IAsyncResult BeginListMessages(EnvelopeParts parts, ImapCriterion[] parameters, Object state)
        {
            return BeginListMessages(parts, parameters, this.OnListMessagesCompleted, state);
        }

        /// <summary>
        /// With params, a call that gives only parts gets an empty criteria array. Overload
        /// resolution may still choose the non-criteria BeginListMessages(EnvelopeParts) for such a
        /// call.
        /// </summary>
        public IAsyncResult BeginListMessages(EnvelopeParts parts, params ImapCriterion[] parameters)
        {
            return BeginListMessages(parts, parameters, this.OnListMessagesCompleted, null);
        }

        /// <summary>
        /// Starts to browse selected messages asynchronously.
        /// </summary>
        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts, ImapCriterion[] parameters, AsyncCallback callback, Object state)
        {
            // Criteria searches run under a separate entry from plain listing, even when the
            // message set is All.
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.ListMessagesWithCriteria, new object[] { messageSet, parts, parameters }));
        }

        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts, ImapCriterion[] parameters, Object state)
        {
            return BeginListMessages(messageSet, parts, parameters, this.OnListMessagesCompleted, state);
        }

        public IAsyncResult BeginListMessages(ImapMessageIdSet messageSet, EnvelopeParts parts, ImapCriterion[] parameters)
        {
            return BeginListMessages(messageSet, parts, parameters, this.OnListMessagesCompleted, null);
        }
        [Description(
             "Occurs after a BeginDownloadMessage call has been completed.")
        ]
        public event System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> DownloadMessageCompleted
        {
            add { this.ab += value; }
            remove { this.ab -= value; }
        }
        /// <summary>
        /// For reporting progress to the GUI, AFTER completing this BeginDownloadMessage operation.
        /// </summary>
        protected virtual void OnDownloadMessageCompleted(IAsyncResult asyncResult)
        {
            // Download completion follows the same rule as the other events. Handlers queued
            // through the synchronizing object can run after the stream has already been written.
            if (this.ab != null)
            {
                if (this.c_FPC != null)
                {
                    this.c_FPC.BeginInvoke(this.ab, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.ab(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// Neither the sequence number nor the stream is checked here. Unlike the unique-id form, a
        /// null or read-only stream is only detected by the background operation.
        /// </summary>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output, AsyncCallback callback, Object state)
        {
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.DownloadMessageBySequenceNumber, new object[] { sequenceNumber, output }));
        }
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output, Object state)
        {
            return BeginDownloadMessage(sequenceNumber, output, this.OnDownloadMessageCompleted, state);
        }
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output)
        {
            return BeginDownloadMessage(sequenceNumber, output, this.OnDownloadMessageCompleted, null);
        }


        /// <summary>
        /// The stream must be non-null and writable. A read-only stream throws IOException here
        /// rather than ArgumentException, and no operation starts.
        /// </summary>
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output, AsyncCallback callback, Object state)
        {
            // Parameter validation
            ImapMessageIdSet.CheckUniqueId(uniqueId);
            if (output == null) throw new System.ArgumentNullException("output");
            if (output.CanWrite == false)
            {
                throw new IOException("Stream is not writable.");
            }
            // The stream is handed to the background operation, which writes to it. The caller
            // must keep it open until the operation completes.
            return (this.BeginInvoke(callback, state,
                                     global::ImapMethodTable.DownloadMessageByUniqueId, new object[] { uniqueId, output }));
        }
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output, Object state)
        {
            return BeginDownloadMessage(uniqueId, output, this.OnDownloadMessageCompleted, state);
        }
    }
    #endregion
}
