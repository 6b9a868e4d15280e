/*
 * Provides the asynchronous Begin/End pair for copying, moving and flagging messages, creating and
 * deleting mailboxes, checking whether a mailbox exists, and disconnecting. For each operation,
 * the fullest Begin overload checks its arguments and passes them to BeginAsyncCall, together with
 * an AsyncMethodCache entry, the caller's callback and the state. The shorter overloads pass the
 * class's own OnXxxCompleted method as the callback. That method raises the matching Completed
 * event, either directly or through c_FPC.BeginInvoke when c_FPC is set. Each End method hands the
 * IAsyncResult and a cache entry to EndAsyncCall and casts what it returns to the operation's
 * result type.
 */
using System;
using System.IO;
using ComponentPro;
using System.ComponentModel;
using ComponentPro.Net;
namespace ComponentPro.Net.Mail
{
    public partial class ImapClient : Component
    {
        #region Async method members

        /// <summary>
        /// Handlers added here are combined into the ah delegate field and removed from it again;
        /// OnCopyMessageCompleted reads that same field, so the event only fires for handlers
        /// registered through this accessor.
        /// </summary>
        [Description("Occurs after a BeginCopyMessage call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> CopyMessageCompleted
        {
            add { ah += value; }
            remove { ah -= value; }
        }
        /// <summary>
        /// Runs as the AsyncCallback for the BeginCopyMessage overloads that take no callback. With
        /// no handlers it does nothing. When c_FPC is non-null, the handlers, sender and a new
        /// event-args object go to c_FPC.BeginInvoke instead of being called on the completing
        /// thread.
        /// </summary>
        protected virtual void OnCopyMessageCompleted(IAsyncResult asyncResult)
        {
            if (ah != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(ah, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    // Returning here keeps the handlers from also running directly below, so each
                    // completion raises the event only once.
                    return;
                }
                ah(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Fullest id-set overload: a null set or folder throws ArgumentNullException and an empty
        /// folder throws ArgumentException before any work starts. The callback is used exactly as
        /// given, so CopyMessageCompleted is raised only if that callback is OnCopyMessageCompleted
        /// or calls it.
        /// </summary>
        public IAsyncResult BeginCopyMessage(ImapMessageIdSet messageSet, string destinationFolder, AsyncCallback callback, object state)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            if (destinationFolder == null)
                throw new ArgumentNullException("destinationFolder");
            if (destinationFolder.Length == 0)
                throw new ArgumentException("String cannot have zero length.", "destinationFolder");
            return BeginAsyncCall(callback, state, AsyncMethodCache.CopyMessageByIdSet, messageSet, destinationFolder);
        }
        /// <summary>
        /// Supplies OnCopyMessageCompleted as the callback so that CopyMessageCompleted fires when
        /// the copy finishes; state is passed through unchanged.
        /// </summary>
        public IAsyncResult BeginCopyMessage(ImapMessageIdSet messageSet, string destinationFolder, object state)
        {
            return BeginCopyMessage(messageSet, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), state);
        }
        /// <summary>
        /// Same as the overload above with a null state.
        /// </summary>
        public IAsyncResult BeginCopyMessage(ImapMessageIdSet messageSet, string destinationFolder)
        {
            return BeginCopyMessage(messageSet, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), null);
        }
        /// <summary>
        /// ImapMessageIdSet.CheckNumber runs before the call starts, so a number it rejects fails
        /// synchronously rather than through the IAsyncResult; destinationFolder is passed on as
        /// given.
        /// </summary>
        public IAsyncResult BeginCopyMessage(int sequenceNumber, string destinationFolder, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckNumber(sequenceNumber);
            return BeginAsyncCall(callback, state, AsyncMethodCache.CopyMessageBySequenceNumber, sequenceNumber, destinationFolder);
        }
        public IAsyncResult BeginCopyMessage(int sequenceNumber, string destinationFolder, object state)
        {
            return BeginCopyMessage(sequenceNumber, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), state);
        }
        public IAsyncResult BeginCopyMessage(int sequenceNumber, string destinationFolder)
        {
            return BeginCopyMessage(sequenceNumber, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), null);
        }
        /// <summary>
        /// The unique id goes through ImapMessageIdSet.CheckString first, and then the UniqueId
        /// cache entry is used instead of the id-set one.
        /// </summary>
        public IAsyncResult BeginCopyMessage(string uniqueId, string destinationFolder, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckString(uniqueId);
            return BeginAsyncCall(callback, state, AsyncMethodCache.CopyMessageByUniqueId, uniqueId, destinationFolder);
        }
        public IAsyncResult BeginCopyMessage(string uniqueId, string destinationFolder, object state)
        {
            return BeginCopyMessage(uniqueId, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), state);
        }
        public IAsyncResult BeginCopyMessage(string uniqueId, string destinationFolder)
        {
            return BeginCopyMessage(uniqueId, destinationFolder, new AsyncCallback(OnCopyMessageCompleted), null);
        }
        /// <summary>
        /// Completes whichever copy overload produced asyncResult and casts EndAsyncCall's object
        /// result to ImapCopyMessageReference; a null result stays null after the cast.
        /// </summary>
        public ImapCopyMessageReference EndCopyMessage(IAsyncResult asyncResult)
        {
            return (ImapCopyMessageReference)EndAsyncCall(asyncResult, AsyncMethodCache.CopyMessageByIdSet);
        }
        /// <summary>
        /// Stores MoveMessageCompleted handlers in the ai field, which OnMoveMessageCompleted
        /// reads.
        /// </summary>
        [Description("Occurs after a BeginMoveMessage call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> MoveMessageCompleted
        {
            add { ai += value; }
            remove { ai -= value; }
        }
        /// <summary>
        /// Callback used by the short BeginMoveMessage overloads. It dispatches through c_FPC when
        /// that is set and otherwise invokes the handlers inline, exactly as the copy variant does.
        /// </summary>
        protected virtual void OnMoveMessageCompleted(IAsyncResult asyncResult)
        {
            if (ai != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(ai, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                ai(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Applies the same null and empty checks as BeginCopyMessage, then starts the call with
        /// the MoveMessageByIdSet entry and the arguments in the order set, folder.
        /// </summary>
        public IAsyncResult BeginMoveMessage(ImapMessageIdSet messageSet, string destinationFolder, AsyncCallback callback, object state)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            if (destinationFolder == null)
                throw new ArgumentNullException("destinationFolder");
            if (destinationFolder.Length == 0)
                throw new ArgumentException("String cannot have zero length.", "destinationFolder");
            return BeginAsyncCall(callback, state, AsyncMethodCache.MoveMessageByIdSet, messageSet, destinationFolder);
        }
        public IAsyncResult BeginMoveMessage(ImapMessageIdSet messageSet, string destinationFolder, object state)
        {
            return BeginMoveMessage(messageSet, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), state);
        }
        public IAsyncResult BeginMoveMessage(ImapMessageIdSet messageSet, string destinationFolder)
        {
            return BeginMoveMessage(messageSet, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), null);
        }
        /// <summary>
        /// Only the sequence number is checked here, by ImapMessageIdSet.CheckNumber, before the
        /// MoveMessageBySequenceNumber entry is used.
        /// </summary>
        public IAsyncResult BeginMoveMessage(int sequenceNumber, string destinationFolder, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckNumber(sequenceNumber);
            return BeginAsyncCall(callback, state, AsyncMethodCache.MoveMessageBySequenceNumber, sequenceNumber, destinationFolder);
        }
        public IAsyncResult BeginMoveMessage(int sequenceNumber, string destinationFolder, object state)
        {
            return BeginMoveMessage(sequenceNumber, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), state);
        }
        public IAsyncResult BeginMoveMessage(int sequenceNumber, string destinationFolder)
        {
            return BeginMoveMessage(sequenceNumber, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), null);
        }
        /// <summary>
        /// Validates the id with ImapMessageIdSet.CheckString, then uses the MoveMessageByUniqueId
        /// entry.
        /// </summary>
        public IAsyncResult BeginMoveMessage(string uniqueId, string destinationFolder, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckString(uniqueId);
            return BeginAsyncCall(callback, state, AsyncMethodCache.MoveMessageByUniqueId, uniqueId, destinationFolder);
        }
        public IAsyncResult BeginMoveMessage(string uniqueId, string destinationFolder, object state)
        {
            return BeginMoveMessage(uniqueId, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), state);
        }
        public IAsyncResult BeginMoveMessage(string uniqueId, string destinationFolder)
        {
            return BeginMoveMessage(uniqueId, destinationFolder, new AsyncCallback(OnMoveMessageCompleted), null);
        }
        /// <summary>
        /// Returns nothing; calling it completes the move and lets EndAsyncCall deliver whatever
        /// outcome it holds for asyncResult.
        /// </summary>
        public void EndMoveMessage(System.IAsyncResult asyncResult)
        {
            EndAsyncCall(asyncResult, AsyncMethodCache.MoveMessageByIdSet);
        }
        /// <summary>
        /// FlagCompleted handlers live in the aj field.
        /// </summary>
        [Description("Occurs after a BeginFlag call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> FlagCompleted
        {
            add { aj += value; }
            remove { aj -= value; }
        }
        /// <summary>
        /// Completion callback for the BeginFlag overloads that take no callback, with the same
        /// c_FPC-or-direct dispatch used by the other operations.
        /// </summary>
        protected virtual void OnFlagCompleted(IAsyncResult asyncResult)
        {
            if (aj != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(aj, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                aj(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Every other BeginFlag overload ends up here, and this is the only one that calls
        /// BeginAsyncCall for flags. It always uses the FlagByIdSet entry and passes the set,
        /// action, flags and keywords in that order, with no checks of its own.
        /// </summary>
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags,string[] keywords, AsyncCallback callback, object state)
        {
            return BeginAsyncCall(callback, state, AsyncMethodCache.FlagByIdSet, messageSet, action, flags, keywords);
        }
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginFlag(messageSet, action, flags,keywords, new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords)
        {
            return BeginFlag(messageSet, action, flags, keywords, new AsyncCallback(OnFlagCompleted), null);
        }

        /// <summary>
        /// Wraps the single sequence number in a set with ImapMessageIdSet.Create, so number-based
        /// flagging reuses the id-set path and the FlagByIdSet entry.
        /// </summary>
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags,string[] keywords, AsyncCallback callback, object state)
        {
            return BeginFlag(ImapMessageIdSet.Create(sequenceNumber), action, flags, keywords,callback, state);
        }
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginFlag(sequenceNumber, action, flags, keywords, new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords)
        {
            return BeginFlag(sequenceNumber, action, flags, keywords, new AsyncCallback(OnFlagCompleted), null);
        }

        /// <summary>
        /// Same wrapping for a unique id: ImapMessageIdSet.Create(uniqueId) builds the set and the
        /// id-set overload does the rest.
        /// </summary>
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags,string[] keywords, AsyncCallback callback, object state)
        {
            return BeginFlag(ImapMessageIdSet.Create(uniqueId), action, flags, keywords,callback, state);
        }
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginFlag(uniqueId, action, flags,keywords, new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords)
        {
            return BeginFlag(uniqueId, action, flags,keywords, new AsyncCallback(OnFlagCompleted), null);
        }

        /// <summary>
        /// Overloads without keywords forward null for keywords. For example, BeginFlag(set,
        /// action, flags) goes through here to the core overload as (set, action, flags, null,
        /// OnFlagCompleted, null).
        /// </summary>
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags, AsyncCallback callback, object state)
        {
            return BeginFlag(messageSet,action,flags,null,callback,state);
        }
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags, object state)
        {
            return BeginFlag(messageSet, action, flags, new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags)
        {
            return BeginFlag(messageSet, action, flags, new AsyncCallback(OnFlagCompleted), null);
        }

        /// <summary>
        /// Builds the set from the number and passes null keywords straight to the core overload in
        /// a single step.
        /// </summary>
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags, AsyncCallback callback, object state)
        {
            return BeginFlag(ImapMessageIdSet.Create(sequenceNumber), action, flags, null,callback, state);
        }
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags, object state)
        {
            return BeginFlag(sequenceNumber, action, flags, new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags)
        {
            return BeginFlag(sequenceNumber, action, flags, new AsyncCallback(OnFlagCompleted), null);
        }

        /// <summary>
        /// Unique-id form without keywords: it creates the set and passes null for keywords.
        /// </summary>
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags, AsyncCallback callback, object state)
        {
            return BeginFlag(ImapMessageIdSet.Create(uniqueId), action, flags,null, callback, state);
        }
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags, object state)
        {
            return BeginFlag(uniqueId, action, flags,  new AsyncCallback(OnFlagCompleted), state);
        }
        public IAsyncResult BeginFlag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags)
        {
            return BeginFlag(uniqueId, action, flags,  new AsyncCallback(OnFlagCompleted), null);
        }
        /// <summary>
        /// Completes any BeginFlag call, since all of them run under the FlagByIdSet entry.
        /// </summary>
        public void EndFlag(System.IAsyncResult asyncResult)
        {
            EndAsyncCall(asyncResult, AsyncMethodCache.FlagByIdSet);
        }
        /// <summary>
        /// CreateMailboxCompleted handlers are kept in the ak field.
        /// </summary>
        [Description("Occurs after a BeginCreateMailbox call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> CreateMailboxCompleted
        {
            add { ak += value; }
            remove { ak -= value; }
        }
        /// <summary>
        /// Callback that the short BeginCreateMailbox overloads supply; it raises
        /// CreateMailboxCompleted through c_FPC when that is set.
        /// </summary>
        protected virtual void OnCreateMailboxCompleted(IAsyncResult asyncResult)
        {
            if (ak != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(ak, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                ak(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Rejects a null folder with ArgumentNullException and an empty one with
        /// ArgumentException; any other string goes to BeginAsyncCall unchanged.
        /// </summary>
        public IAsyncResult BeginCreateMailbox(string folder, AsyncCallback callback, object state)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");
            if (folder.Length == 0)
                throw new ArgumentException("String cannot have zero length.", "folder");
            return BeginAsyncCall(callback, state, AsyncMethodCache.CreateMailbox, folder);
        }
        public IAsyncResult BeginCreateMailbox(string folder, object state)
        {
            return BeginCreateMailbox(folder, new AsyncCallback(OnCreateMailboxCompleted), state);
        }
        public IAsyncResult BeginCreateMailbox(string folder)
        {
            return BeginCreateMailbox(folder, new AsyncCallback(OnCreateMailboxCompleted), null);
        }
        /// <summary>
        /// Has no result; it finishes the CreateMailbox call started with asyncResult.
        /// </summary>
        public void EndCreateMailbox(System.IAsyncResult asyncResult)
        {
            EndAsyncCall(asyncResult, AsyncMethodCache.CreateMailbox);
        }
        /// <summary>
        /// DeleteMailboxCompleted handlers are kept in the al field.
        /// </summary>
        [Description("Occurs after a BeginDeleteMailbox call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> DeleteMailboxCompleted
        {
            add { al += value; }
            remove { al -= value; }
        }
        /// <summary>
        /// Raises DeleteMailboxCompleted for the short BeginDeleteMailbox overloads, marshalled
        /// through c_FPC when it is present.
        /// </summary>
        protected virtual void OnDeleteMailboxCompleted(IAsyncResult asyncResult)
        {
            if (al != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(al, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                al(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Same folder rules as BeginCreateMailbox: null and empty names are refused before the
        /// DeleteMailbox entry is started.
        /// </summary>
        public IAsyncResult BeginDeleteMailbox(string folder, AsyncCallback callback, object state)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");
            if (folder.Length == 0)
                throw new ArgumentException("String cannot have zero length.", "folder");
            return BeginAsyncCall(callback, state, AsyncMethodCache.DeleteMailbox, folder);
        }
        public IAsyncResult BeginDeleteMailbox(string folder, object state)
        {
            return BeginDeleteMailbox(folder, new AsyncCallback(OnDeleteMailboxCompleted), state);
        }
        public IAsyncResult BeginDeleteMailbox(string folder)
        {
            return BeginDeleteMailbox(folder, new AsyncCallback(OnDeleteMailboxCompleted), null);
        }
        public void EndDeleteMailbox(System.IAsyncResult asyncResult)
        {
            EndAsyncCall(asyncResult, AsyncMethodCache.DeleteMailbox);
        }
        /// <summary>
        /// DisconnectCompleted handlers are kept in the am field.
        /// </summary>
        [Description("Occurs after a BeginDisconnect call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> DisconnectCompleted
        {
            add { am += value; }
            remove { am -= value; }
        }
        /// <summary>
        /// Completion callback for the parameterless and state-only BeginDisconnect overloads.
        /// </summary>
        protected virtual void OnDisconnectCompleted(IAsyncResult asyncResult)
        {
            if (am != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(am, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                am(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// Passes an empty argument array because disconnecting needs no operation arguments beyond
        /// the cache entry.
        /// </summary>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            return BeginAsyncCall(callback, state, AsyncMethodCache.Disconnect, new object[0]);
        }
        public IAsyncResult BeginDisconnect(object state)
        {
            return BeginDisconnect(new AsyncCallback(OnDisconnectCompleted), state);
        }
        public IAsyncResult BeginDisconnect()
        {
            return BeginDisconnect(new AsyncCallback(OnDisconnectCompleted), null);
        }
        /// <summary>
        /// Casts EndAsyncCall's result to string, so the Disconnect operation is expected to yield
        /// a string or null.
        /// </summary>
        public string EndDisconnect(System.IAsyncResult asyncResult)
        {
            return (string)EndAsyncCall(asyncResult, AsyncMethodCache.Disconnect);
        }
        /// <summary>
        /// MailboxExistsCompleted handlers are kept in the an field.
        /// </summary>
        [Description("Occurs after a BeginMailboxExists call has been completed.")]
        public event System.EventHandler<AsyncMethodCompletedEventArgs> MailboxExistsCompleted
        {
            add { an += value; }
            remove { an -= value; }
        }
        /// <summary>
        /// Raises MailboxExistsCompleted for the BeginMailboxExists overloads that don't take a
        /// callback.
        /// </summary>
        protected virtual void OnMailboxExistsCompleted(IAsyncResult asyncResult)
        {
            if (an != null)
            {
                if (c_FPC != null)
                {
                    c_FPC.BeginInvoke(an, new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                    return;
                }
                an(this, new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }
        /// <summary>
        /// A null folder passes the check and reaches BeginAsyncCall, because only non-null names
        /// are scanned. IndexOfAny returns -1 when none of the characters in c_R7E appear, so the
        /// call proceeds. If it finds one at index 0 or later, an ArgumentException is thrown at
        /// once.
        /// </summary>
        public IAsyncResult BeginMailboxExists(string folder, AsyncCallback callback, object state)
        {
            if (folder != null && folder.IndexOfAny(c_R7E) >= 0)
            {
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
            }
            return BeginAsyncCall(callback, state, AsyncMethodCache.MailboxExists, folder);
        }
        public IAsyncResult BeginMailboxExists(string folder, object state)
        {
            return BeginMailboxExists(folder, new AsyncCallback(OnMailboxExistsCompleted), state);
        }
        public IAsyncResult BeginMailboxExists(string folder)
        {
            return BeginMailboxExists(folder, new AsyncCallback(OnMailboxExistsCompleted), null);
        }
        /// <summary>
        /// The cast unboxes EndAsyncCall's result, so it must return a boxed bool for the
        /// MailboxExists entry; true or false is then handed to the caller.
        /// </summary>
        public bool EndMailboxExists(System.IAsyncResult asyncResult)
        {
            return (bool)EndAsyncCall(asyncResult, AsyncMethodCache.MailboxExists);
        }
        #endregion
    }
}
