using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Security;
using ComponentPro.Net.Security.Ntlm;
using ComponentPro.Net.Security.Sasl;
using AsyncCompletedEventHandler = ComponentPro.AsyncCompletedEventHandler;
using AsyncCompletedEventArgs = ComponentPro.AsyncCompletedEventArgs;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides methods for interacting with an IMAP server and retrieving mail messages.
    /// </summary>
    public partial class Imap : Component, INetClient, IAsyncProvider, ITraceSource
    {
        #region Methods

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet,
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, 
            AsyncCompletedEventHandler callback, object userState)
        {
            // Every FlagAsync overload funnels into this one, so this is where a null message set
            // is checked.
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            // Recent is rejected here for every modifier, Add, Remove or replace alike, because
            // the server assigns and clears it by itself.
            if ((flags & ImapMessageFlags.Recent) != 0)
            {
                throw new ArgumentException(
                    "The 'Recent' flag cannot be set by the client, " +
                    "it is assigned and cleared automatically by the server.", "flags");
            }
            // Keywords are checked on the calling thread, before the job starts, so a bad keyword
            // throws from this call and never reaches the completion callback. The overloads that
            // take no keywords pass null here.
            ImapTools.CheckKeywords(keywords);

            // The trailing arguments are stored in this order: message set, modifier, flags,
            // keywords. RunSync reads them back by position for MethodTypes.Flag, so the order
            // must match what DeleteMessageAsync and UndeleteMessageAsync also pass.
            return AsyncMethod.StartAsync(this, callback, userState,
                new RunSyncDelegate(RunSync),
                (int)MethodTypes.Flag, messageSet, modifier, flags, keywords);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet,
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords,
            object userState)
        {
            // Without a callback, completion is reported through OnFlagCompleted, which raises the
            // class's flag-completed event.
            return FlagAsync(messageSet, modifier, flags, keywords, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet,
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords)
        {
            return FlagAsync(messageSet, modifier, flags, keywords, OnFlagCompleted, null);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet,
            ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback,
            object userState)
        {
            return FlagAsync(messageSet, modifier, flags, null, callback, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet,
            ImapFlagModifier modifier, ImapMessageFlags flags, object userState)
        {
            return FlagAsync(messageSet, modifier, flags, null, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(ImapMessageIdCollection messageSet, 
            ImapFlagModifier modifier, ImapMessageFlags flags)
        {
            return FlagAsync(messageSet, modifier, flags, null, OnFlagCompleted, null);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, 
            ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState)
        {
            // A single inbox index is wrapped as a one-item message set, so the job runs the same
            // path as a multi-message request.
            ImapMessageIdCollection messageSet = 
                ImapMessageIdCollection.Build(messageInboxIndex);
            return FlagAsync(messageSet, modifier, flags, null, callback, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex,
            ImapFlagModifier modifier, ImapMessageFlags flags, object userState)
        {
            return FlagAsync(messageInboxIndex, modifier, flags, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex, ImapFlagModifier modifier,
            ImapMessageFlags flags)
        {
            return FlagAsync(messageInboxIndex, modifier, flags, OnFlagCompleted, null);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, ImapFlagModifier modifier, 
            ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState)
        {
            // A single unique id is wrapped as a one-item message set of unique ids.
            ImapMessageIdCollection messageSet = ImapMessageIdCollection.Build(uniqueId);

            return FlagAsync(messageSet, modifier, flags, null, callback, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, ImapFlagModifier modifier, 
            ImapMessageFlags flags, object userState)
        {
            return FlagAsync(uniqueId, modifier, flags, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, 
            ImapFlagModifier modifier, ImapMessageFlags flags)
        {
            return FlagAsync(uniqueId, modifier, flags, OnFlagCompleted, null);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex,
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, 
            AsyncCompletedEventHandler callback, object userState)
        {
            ImapMessageIdCollection messageSet =
                ImapMessageIdCollection.Build(messageInboxIndex);
            return FlagAsync(messageSet, modifier, flags, keywords, callback, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex, ImapFlagModifier modifier,
            ImapMessageFlags flags, string[] keywords, object userState)
        {
            return FlagAsync(messageInboxIndex, modifier, flags, keywords,
                OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(int messageInboxIndex, ImapFlagModifier modifier,
            ImapMessageFlags flags, string[] keywords)
        {
            return FlagAsync(messageInboxIndex, modifier, flags, keywords,
                OnFlagCompleted, null);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous flagging operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, 
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, 
            AsyncCompletedEventHandler callback, object userState)
        {
            ImapMessageIdCollection messageSet = ImapMessageIdCollection.Build(uniqueId);
            return FlagAsync(messageSet, modifier, flags, keywords, callback, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// flagging operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, ImapFlagModifier modifier,
            ImapMessageFlags flags, string[] keywords, object userState)
        {
            return FlagAsync(uniqueId, modifier, flags, keywords, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Sets the specified message IMAP flags and keywords to the specified value.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="modifier">The flag modifying operation, see <see cref="ImapFlagModifier"/>.</param>
        /// <param name="flags">The IMAP flags to be set, see <see cref="ImapMessageFlags"/>.</param>
        /// <param name="keywords">The keywords to be set. Each name must start with a '$'.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult FlagAsync(string uniqueId, 
            ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords)
        {
            return FlagAsync(uniqueId, modifier, flags, keywords, OnFlagCompleted, null);
        }

        /// <summary>
        /// Marks the specified messages for deletion. This method doesn't expunge the messages, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(ImapMessageIdCollection)"/>.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous delete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(ImapMessageIdCollection messageSet, 
            AsyncCompletedEventHandler callback, object userState)
        {
            // This is checked here as well as in FlagAsync, because this method calls
            // AsyncMethod.StartAsync directly rather than going through FlagAsync.
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }

            // Deletion is only a Flag job that adds the Deleted flag with no keywords. Nothing is
            // expunged, and the Recent and keyword checks in FlagAsync are not needed here.
            return AsyncMethod.StartAsync(this, callback, userState,
                new RunSyncDelegate(RunSync), (int)MethodTypes.Flag,
                messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Marks the specified messages for deletion. This method doesn't expunge the messages, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(ImapMessageIdCollection)"/>.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(ImapMessageIdCollection messageSet, 
            object userState)
        {
            // Completion goes to OnDeleteMessageCompleted rather than OnFlagCompleted, so
            // DeleteMessageCompleted subscribers are notified even though the job type is Flag.
            return DeleteMessageAsync(messageSet, OnDeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified messages for deletion. This method doesn't expunge the messages, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(ImapMessageIdCollection)"/>.
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(ImapMessageIdCollection messageSet)
        {
            return DeleteMessageAsync(messageSet, OnDeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the message, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(string)"/>.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous delete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(string uniqueId, 
            AsyncCompletedEventHandler callback, object userState)
        {
            return DeleteMessageAsync(ImapMessageIdCollection.Build(uniqueId), callback, userState);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the message, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(string)"/>.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(string uniqueId, 
            object userState)
        {
            return DeleteMessageAsync(uniqueId, OnDeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the message, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(string)"/>.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(string uniqueId)
        {
            return DeleteMessageAsync(uniqueId, OnDeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the messages, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(ImapMessageIdCollection)"/>.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous delete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(int messageInboxIndex, 
            AsyncCompletedEventHandler callback, object userState)
        {
            return DeleteMessageAsync(ImapMessageIdCollection.Build(messageInboxIndex), 
                callback, userState);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the message, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(int)"/>.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// delete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(int messageInboxIndex, 
            object userState)
        {
            return DeleteMessageAsync(messageInboxIndex, OnDeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message for deletion. This method doesn't expunge the message, 
        /// so once sent a client can undelete by calling <see cref="UndeleteMessage(int)"/>.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult DeleteMessageAsync(int messageInboxIndex)
        {
            return DeleteMessageAsync(messageInboxIndex, OnDeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks the specified messages for non-deletion. 
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous undelete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(ImapMessageIdCollection messageSet, 
            AsyncCompletedEventHandler callback, object userState)
        {
            // This is checked here as well as in FlagAsync, because this method calls
            // AsyncMethod.StartAsync directly rather than going through FlagAsync.
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }

            // Undeleting uses the same Flag job as deleting, with Remove in place of Add on the
            // Deleted flag.
            return AsyncMethod.StartAsync(this, callback, userState, 
                new RunSyncDelegate(RunSync),(int)MethodTypes.Flag,
                messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Marks the specified messages for non-deletion. 
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(ImapMessageIdCollection messageSet, 
            object userState)
        {
            return UndeleteMessageAsync(messageSet, OnUndeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified messages for non-deletion. 
        /// </summary>
        /// <param name="messageSet">A collection of message identifiers for the operation.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(ImapMessageIdCollection messageSet)
        {
            return UndeleteMessageAsync(messageSet, OnUndeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks the specified message for non-deletion.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous undelete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(string uniqueId, 
            AsyncCompletedEventHandler callback, object userState)
        {
            return UndeleteMessageAsync(ImapMessageIdCollection.Build(uniqueId), callback, userState);
        }

        /// <summary>
        /// Marks the specified message for non-deletion.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(string uniqueId, 
            object userState)
        {
            return UndeleteMessageAsync(uniqueId, OnUndeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message for non-deletion. 
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the requested message in the open folder.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(string uniqueId)
        {
            return UndeleteMessageAsync(uniqueId, OnUndeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks the specified message for non-deletion.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous undelete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(int messageInboxIndex, 
            AsyncCompletedEventHandler callback, object userState)
        {
            return UndeleteMessageAsync(ImapMessageIdCollection.Build(messageInboxIndex),
                callback, userState);
        }

        /// <summary>
        /// Marks the specified message for non-deletion.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(int messageInboxIndex, 
            object userState)
        {
            return UndeleteMessageAsync(messageInboxIndex, 
                OnUndeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message for non-deletion.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the requested message in the open folder.</param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(int messageInboxIndex)
        {
            return UndeleteMessageAsync(messageInboxIndex,
                OnUndeleteMessageCompleted, null);
        }

        /// <summary>
        /// Marks all messages for non-deletion.
        /// </summary>
        /// <param name="callback">
        /// The method to be invoked when the asynchronous undelete operation completes.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(AsyncCompletedEventHandler callback,
            object userState)
        {
            // With no message given, the target is ImapMessageIdCollection.InternalAll, so the
            // Deleted flag is removed from every message in the open folder.
            return UndeleteMessageAsync(ImapMessageIdCollection.InternalAll, callback, userState);
        }

        /// <summary>
        /// Marks all messages for non-deletion.
        /// </summary>
        /// <param name="userState">
        /// A user-defined object that qualifies or contains information about an asynchronous 
        /// undelete operation.
        /// </param>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync(object userState)
        {
            return UndeleteMessageAsync(OnUndeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks all messages for non-deletion.
        /// </summary>
        /// <returns>The async state information that is returned when the asynchronous method was
        /// invoked.</returns>
        public ExtendedAsyncResult UndeleteMessageAsync()
        {
            return UndeleteMessageAsync(OnUndeleteMessageCompleted, null);
        }

        #endregion Methods

        #region Async event handling

        /// <summary>
        /// Occurs when an asynchronous delete operation completes. 
        /// </summary>
        /// <remarks>
        /// This event doesn't expunge the messages, 
        /// so once received a client can undelete by calling <see cref="UndeleteMessage(ImapMessageIdCollection)"/>.
        /// </remarks>
        public event AsyncCompletedEventHandler DeleteMessageCompleted
        {
            // Synchronized on the add and remove accessors locks the instance, so subscribing and
            // unsubscribing from several threads does not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                bg += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                bg -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="DeleteMessageCompleted"/> event. It is called when the asynchronous 
        /// flagging operation completes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
        protected virtual void OnDeleteMessageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            AsyncCompletedEventHandler temp = bg;

            if (temp != null)
            {
                temp(sender, e);
            }
        }

        /// <summary>
        /// Occurs when an asynchronous undelete operation completes.
        /// </summary>
        /// <remarks>
        /// Warning: the server may already have expunged the messages, in which case this method 
        /// will throw an error. There is no way to reliably determine whether an expunge operation
        /// has executed on the server.
        /// </remarks>
        public event AsyncCompletedEventHandler UndeleteMessageCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                bh += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                bh -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="UndeleteMessageCompleted"/> event. It is called when the asynchronous 
        /// flagging operation completes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
        protected virtual void OnUndeleteMessageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The delegate is copied first, for the same reason as in OnDeleteMessageCompleted.
            AsyncCompletedEventHandler temp = bh;

            if (temp != null)
            {
                temp(sender, e);
            }
        }

        #endregion Async event handling

        #region Reserved

        /// <summary>
        /// Job types are passed to RunSync as (int) values, so the order of these members matters.
        /// Inserting or reordering one changes the number of every member after it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
#pragma warning disable 0169
        private enum MethodTypes
        {
            Connect,
            Disconnect,
            Authenticate,
            AuthenticateGssApi,
            AuthenticateNoCredentials,
            Purge,
            CheckForUpdates,
            Secure,
            Search,
            ListMessages,
            FolderExists,
            ListFolders,
            GetFolderInfo,
            ListMailboxes,
            Deselect,
            Select,
            ExecuteLockedSync,
            SetMailboxCheckpoint,
            /// <summary>
            /// Flag, delete and undelete requests all dispatch under this one value.
            /// </summary>
            Flag,
            MoveMessage,
            CopyMessage,
            StoreRawMessage,
            StoreMessageFolderMailMessageFlagsKeywords,
            StoreMessageFolderMimeMessageFlagsKeywords,
            StoreMessageFolderFromToSubjectBodyFlagsKeywords,
            StoreMessageFolderStreamFlagsKeywords,
            StoreMessageFolderPathFlagsKeywords,
            GetMessageSequenceNumberStreamRemoteOffsetLength,
            GetMessageUniqueIdStreamRemoteOffsetLength,
            GetMessageSequenceNumberFileNameRemoteOffsetLength,
            GetMessageUniqueIdFileNameRemoteOffsetLength,
            GetMailMessageMessageInboxIndex,
            GetMailMessageUniqueId,
            GetMimeMessageMessageInboxIndex,
            GetMimeMessageUniqueId,
            GetMessageHeadersSequenceNumber,
            GetMessageHeadersUniqueIdOutput,
            GetMessagePart,
            GetMessageInfoSequenceNumber,
            GetMessageInfoUniqueId,
            SendCommand,
            ReadResponse
        }
#pragma warning restore 0169

        /// <summary>
        /// These two characters are treated specially in folder names here.
        /// </summary>
        private static readonly char[] FolderSpecials = { '*', '%' };

        private static readonly string[] ImapVersions = { "IMAP4", "IMAP4rev1" };

        #region Nested Type: MessageListExecutor

        private sealed class MessageListExecutor
        {
            /// <summary>
            /// With no action set, Fetch returns at once and does no work, including the clearing
            /// of arg2 that the finally block would otherwise do.
            /// </summary>
            public Action<ImapMessage> action;
            public Imap client;
            public ImapEnvelopeParts fetchFlags;
            public ArrayList messageList;
            public ImapMessageIdCollection messageSet;
            /// <summary>
            /// partialOffset and validity are passed unchanged to PopulateCollection for every
            /// message in the stream.
            /// </summary>
            public long partialOffset;
            public int processed;
            public string response;
            public bool shouldReset;
            public uint validity;

            /// <summary>
            /// Handles one fetched response line at a time. Only lines that start with "* " become
            /// a message; any other line is skipped, but the finally block still runs for it.
            /// </summary>
            public void Fetch(string arg1, ArrayList arg2)
            {
                if (action == null)
                {
                    return;
                }

                try
                {
                    if (arg1.StartsWith("* "))
                    {
                        // messageList is reused for every untagged line, so it is cleared before
                        // each use. It holds exactly one line when the ImapResponse is built,
                        // which keeps each parse to the current message only.
                        messageList.Clear();
                        messageList.Add(arg1);
                        // The response is built with response + " OK" as its status line so it
                        // parses as a completed command, even though the real tagged reply has not
                        // yet arrived.
                        ImapResponse imapResponse = new ImapResponse(
                            messageList, response + " OK", ImapResponseKind.Command, arg2);
                        var allMessages = new ImapMessageCollection();

                        // The identifier part that matches the message set's id type is always
                        // added to fetchFlags. Each parsed message then carries the same kind of
                        // id the caller used, whether a unique id or an inbox index.
                        ImapEnvelopeParts mustFetchFlags = messageSet.Type == ImapIdType.UniqueID
                                                               ? ImapEnvelopeParts.UniqueId
                                                               : ImapEnvelopeParts.InboxIndex;
                        PopulateCollection(allMessages, imapResponse, fetchFlags | mustFetchFlags,
                                           validity, client._encoding, partialOffset);
                        // The action gets a message only when this line parsed to exactly one
                        // message with a raw body. Zero, several, or a message without RawMessage
                        // are dropped without calling the action.
                        if (allMessages.Count == 1 && allMessages[0].RawMessage != null)
                        {
                            action(allMessages[0]);
                        }
                    }
                }
                finally
                {
                    // When shouldReset is set, each entry of arg2 from processed onward is set to
                    // null. This stops entries that were already handed out from piling up over a
                    // long fetch.
                    if (shouldReset)
                    {
                        // processed persists across calls, so entries cleared earlier are not
                        // visited again. Each call only clears entries added since the last call.
                        while (processed < arg2.Count)
                        {
                            arg2[processed++] = null;
                        }
                    }
                }
            }
        }

        #endregion Nested Type: MessageListExecutor

        #endregion Reserved
    }
}
