using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.Net.Mail {
    public partial class Imap {
        #region Connection

        #region ConnectAsync

        /// <summary>
        /// Performs a connection request to a remote server asynchronously. The <see cref="ConnectCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="serverName">The name or IP address of the remote server.</param>
        /// <param name="serverPort">The port of the remote server.To use the default port, specify the default (0) port.</param>
        /// <param name="userState">An optional user-supplied state object to return to the client when the <see cref="ConnectCompleted"/> event is raised.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null reference.</exception>
        /// <exception cref="ArgumentException"><paramref name="serverName"/> is empty string.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range of valid port numbers.</exception>
        /// <exception cref="InvalidOperationException">The client is already connected.</exception>
        public Task<string> ConnectAsync(string serverName, int serverPort, object userState = null) {
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }

        /// <summary>Starts an asynchronous attempt to connect to the specified host.</summary>
        /// <param name="serverName">The name or IP address of the remote server.</param>
        /// <param name="serverPort">The port of the remote server.To use the default port, specify the default (0) port.</param>
        /// <param name="security">Specifies the security mode to be used for the connectin.</param>
        /// <param name="callback">A optional callback method to be executed upon async operation completion.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the connection operation.</returns>
        public Task<string> ConnectAsync(string serverName, int serverPort, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null) {
            // A port of 0 stands for the default port, so the value placed in the argument array
            // below may differ from what the caller passed.
            ValidateConnectArguments(ref serverName, ref serverPort, security);
            // Validation runs before anything is queued, so bad arguments throw on the calling
            // thread instead of surfacing in the completion event. The server name and port are
            // passed by reference, so the array holds the values after validation. Operation code
            // 0 and the argument order { serverName, serverPort, security } must match what
            // InvokeAsyncMethod unpacks for this code.
            return AsyncOperationHelper.RunAsync<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 0, new object[] { serverName, serverPort, security });
        }

        /// <summary>Starts an asynchronous attempt to connect to the specified host.</summary>
        /// <param name="serverName">The name or IP address of the remote server.</param>
        /// <param name="serverPort">The port of the remote server.To use the default port, specify the default (0) port.</param>
        /// <param name="security">Specifies the security mode to be used for the connectin.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the connection operation.</returns>
        public Task ConnectAsync(string serverName, int serverPort, SecurityMode security, object userState = null) {
            // The Task<string> returned by the inner overload is exposed here only as a plain
            // Task.
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
        }

        /// <summary>Starts an asynchronous attempt to connect to the specified host.</summary>
        /// <param name="serverName">The name or IP address of the remote server.</param>
        /// <param name="security">Specifies the security mode to be used for the connectin.</param>
        /// <param name="callback">A optional callback method to be executed upon async operation completion.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the connection operation.</returns>
        public Task<string> ConnectAsync(string serverName, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null) {
            // Passing port 0 asks for the default port for the chosen security mode.
            return ConnectAsync(serverName, 0, security, callback, userState);
        }

        /// <summary>Starts an asynchronous attempt to connect to the specified host.</summary>
        /// <param name="serverName">The name or IP address of the remote server.</param>
        /// <param name="security">Specifies the security mode to be used for the connectin.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the connection operation.</returns>
        public Task<string> ConnectAsync(string serverName, SecurityMode security, object userState = null) {
            // This uses the default port and raises ConnectCompleted through OnConnectCompleted
            // when no callback is given.
            return ConnectAsync(serverName, 0, security, OnConnectCompleted, userState);
        }
        #endregion
        #region DisconnectAsync
        /// <summary>
        /// Occurs when an asynchronous <see cref="DisconnectAsync(ComponentPro.ExtendedAsyncCompletedEventHandler&lt;System.String&gt;,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string> DisconnectCompleted;
        /// <summary>
        /// Raises the <see cref="OnDisconnectCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs"/>that contains event data.</param>
        protected virtual void OnDisconnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var exp = DisconnectCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>Starts an asynchronous attempt to close a connection.</summary>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <returns>A task that represents the connection operation.</returns>
        public Task<string> DisconnectAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState = null) {
            // Operation code 1 takes no arguments, so an empty array is passed rather than null.
            return AsyncOperationHelper.RunAsync<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 1, new object[0]);
        }

        /// <summary>Starts an asynchronous attempt to close a connection.</summary>
        /// <param name="userState">A user-defined object that is passed to the method.</param> 
        /// <returns>A task that represents the connection operation.</returns>
        /// <exception cref="InvalidOperationException">The connection is not established yet.</exception>
        public Task<string> DisconnectAsync(object userState) {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }

        /// <summary>Starts an asynchronous attempt to close a connection.</summary>
        /// <returns>A task that represents the connection operation.</returns>
        public Task<string> DisconnectAsync() {
            return DisconnectAsync(OnDisconnectCompleted);
        }

        #endregion

        #region UpgradeConnectionAsync
        /// <summary>
        /// Occurs when an asynchronous <see cref="UpgradeConnectionAsync(ComponentPro.ExtendedAsyncCompletedEventHandler&lt;System.String&gt;,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
        public event AsyncCompletedEventHandler UpgradeConnectionCompleted;
        /// <summary>
        /// Raises the <see cref="OnUpgradeConnectionCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/>that contains event data.</param>
        protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e) {
            var exp = UpgradeConnectionCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>Starts an asynchronous attempt to upgrade the current connection to a secure connection.</summary>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param> 
        public Task UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object userState = null) {

            // Operation code 7 is the connection upgrade and takes no arguments. Its result is
            // untyped, which is why this uses the non-generic RunAsync and an
            // AsyncCompletedEventHandler.
            return AsyncOperationHelper.RunAsync(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 7, new object[0]);
        }

        /// <summary>Starts an asynchronous attempt to upgrade the current connection to a secure connection.</summary>
        /// <param name="userState">A user-defined object that is passed to the method.</param> 
        /// <exception cref="InvalidOperationException">The connection is not established or the server does not support STARTTLS command.</exception>
        public Task UpgradeConnectionAsync(object userState) {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
        }

        /// <summary>Starts an asynchronous attempt to upgrade the current connection to a secure connection.</summary>
        /// <returns>A task that represents the connection upgrade operation.</returns>
        public Task UpgradeConnectionAsync() {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted);
        }

        #endregion

        #region ReadResponseAsync

        /// <summary>
        /// Occurs when an asynchronous <see cref="ReadResponseAsync(ComponentPro.ExtendedAsyncCompletedEventHandler&lt;ComponentPro.Net.Mail.ImapResponse&gt;,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<ImapResponse> ReadResponseCompleted;
        /// <summary>
        /// Raises the <see cref="OnReadResponseCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{ImapResponse}"/>that contains event data.</param>
        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapResponse> e) {
            var exp = ReadResponseCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>Begins an asynchronous operation to read an IMAP response.</summary>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <returns>A task that represents the asynchronous read operation.</returns>
        public Task<ImapResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<ImapResponse> callback, object userState = null) {
            // Operation code 38 reads one response and yields it as the task result.
            return AsyncOperationHelper.RunAsync<ImapResponse>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 38, new object[0]);
        }

        /// <summary>Begins an asynchronous operation to read an IMAP response.</summary>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the asynchronous read operation.</returns>
        public Task<ImapResponse> ReadResponseAsync(object userState) {
            return ReadResponseAsync(OnReadResponseCompleted, userState);
        }

        /// <summary>Begins an asynchronous operation to read an IMAP response.</summary>
        /// <returns>A task that represents the asynchronous read operation.</returns>
        public Task<ImapResponse> ReadResponseAsync() {
            return ReadResponseAsync(OnReadResponseCompleted);
        }

        #endregion 

        #region SendCommandAsync

        /// <summary>
        /// Occurs when an asynchronous <see cref="SendCommandAsync(string,object[],object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
        public event AsyncCompletedEventHandler SendCommandCompleted;
        /// <summary>
        /// Raises the <see cref="OnSendCommandCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/>that contains event data.</param>
        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e) {
            var exp = SendCommandCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>Begins an asynchronous operation to send IMAP command.</summary>
        /// <param name="command">The IMAP command</param>
        /// <param name="parameters">The IMAP parameters</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task SendCommandAsync(string command, object[] parameters, AsyncCompletedEventHandler callback, object userState = null) {
            if (command == null) {
                throw new ArgumentNullException("command");
            }
            // Whitespace-only commands are rejected as well as empty ones, because the length
            // check is made on the trimmed string.
            if (command.Trim().Length == 0) {
                throw new ArgumentException("Argument cannot be empty.", "command");
            }
            // An empty parameter array is allowed, but null is not.
            if (parameters == null) {
                throw new ArgumentNullException("parameters");
            }
            // Operation code 37 expects { command, parameters } in that order. The parameter array
            // is passed as a single element, not spread out.
            return AsyncOperationHelper.RunAsync(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 37, new object[] { command, parameters });
        }

        /// <summary>Begins an asynchronous operation to send IMAP command.</summary>
        /// <param name="command">The IMAP command</param>
        /// <param name="parameters">The IMAP parameters</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task SendCommandAsync(string command, object[] parameters, object userState = null) {
            return SendCommandAsync(command, parameters, OnSendCommandCompleted, userState);
        }

        #endregion 

        #region CheckForUpdatesAsync

        /// <summary>
        /// Occurs when an asynchronous <see cref="CheckForUpdatesAsync(int,ComponentPro.ExtendedAsyncCompletedEventHandler&lt;System.Boolean&gt;,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous CheckForUpdatesAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<bool> CheckForUpdatesCompleted;
        /// <summary>
        /// Raises the <see cref="OnCheckForUpdatesCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{Boolean}"/>that contains event data.</param>
        protected virtual void OnCheckForUpdatesCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e) {
            var exp = CheckForUpdatesCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>Check the server for new updates on mailbox. If any update is detected, <see cref="Inbox"/> property will be updated.</summary>
        /// <param name="duration">The duration in milliseconds for the check.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<bool> CheckForUpdatesAsync(int duration, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null) {
            // The duration is in milliseconds and must be at least 1. Zero and negative values
            // throw before any work is queued.
            if (duration < 1) {
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");
            }
            // Operation code 6 receives the duration as its only argument.
            return AsyncOperationHelper.RunAsync<bool>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 6, new object[] { duration });
        }

        /// <summary>Check the server for new updates on mailbox. If any update is detected, <see cref="Inbox"/> property will be updated.</summary>
        /// <param name="duration">The duration in milliseconds for the check.</param>
        /// <param name="userState">A user-defined object that is passed to the method described.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<bool> CheckForUpdatesAsync(int duration, object userState = null) {
            return CheckForUpdatesAsync(duration, OnCheckForUpdatesCompleted, userState);
        }

        /// <summary>Check the server for new updates on mailbox. If any update is detected, <see cref="Inbox"/> property will be updated.</summary>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<bool> CheckForUpdatesAsync(ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null) {
            // When no duration is given, this uses the smallest accepted value of 1 millisecond.
            return CheckForUpdatesAsync(1, callback, userState);
        }

        /// <summary>Check the server for new updates on mailbox. If any update is detected, <see cref="Inbox"/> property will be updated.</summary>
        /// <param name="userState">A user-defined object that is passed to the method described.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<bool> CheckForUpdatesAsync(object userState) {
            return CheckForUpdatesAsync(OnCheckForUpdatesCompleted, userState);
        }

        /// <summary>Check the server for new updates on mailbox. If any update is detected, <see cref="Inbox"/> property will be updated.</summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<bool> CheckForUpdatesAsync() {
            return CheckForUpdatesAsync(OnCheckForUpdatesCompleted);
        }
        #endregion

        #endregion

        #region Expunge

        /// <summary>
        /// Expunges all the sent deleted messages or the specified messages in the mailbox.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        public void Purge(ImapMessageSet messageSet) {
            // A null set or the all-messages set skips both checks below. Only a partial set is
            // limited to unique IDs on servers that report UIDPLUS.
            if (messageSet != null && !messageSet.AllMessagesSet) {
                if (!messageSet.IsUniqueIdSet) {
                    throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
                } else if ((c_BPE & c_FQE & ImapFeatures.UidPlus) == 0) {
                    throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
                }
            }
            // The message set may be null here, because the guard above only inspects non-null
            // sets.
            PurgeCommand(messageSet);
        }

        /// <summary>
        /// Expunges all the sent deleted messages or the specified messages in the mailbox.</summary>
        public void Purge() {
            // Purging with the all-messages set bypasses the unique-ID and UIDPLUS checks in
            // Purge.
            Purge(ImapMessageSet.AllMessages);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="keywords">The flag keywords.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // Any request that includes Recent is rejected, even when the modifier is Remove,
            // because the server owns that flag.
            if ((flags & ImapMessageFlags.Recent) != 0) {
                throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
            }
            // Keywords are checked before anything is sent. Overloads without keywords pass null
            // here, not an empty array.
            SecurityUtil.VerifyKeywords(keywords);
            UpdateFlag(messageSet, modifier, flags, keywords);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags) {
            // A literal null passed to a params parameter arrives as a null array, not as an array
            // holding one null element.
            Flag(messageSet, modifier, flags, null);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageInboxIndex">The target message specified using its <see cref="Inbox"/> index.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags) {
            // An index with no matching message makes FromInboxIndex throw before Flag runs.
            Flag(ImapMessageSet.FromInboxIndex(messageInboxIndex), modifier, flags, null);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="uniqueId">The target message specified using its unique ID.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags) {
            Flag(ImapMessageSet.FromUniqueId(uniqueId), modifier, flags, null);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageInboxIndex">The target message specified using its <see cref="Inbox"/> index.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="keywords">The flag keywords.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords) {
            Flag(ImapMessageSet.FromInboxIndex(messageInboxIndex), modifier, flags, keywords);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="uniqueId">The target message specified using its unique ID.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="keywords">The flag keywords.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public void Flag(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords) {
            Flag(ImapMessageSet.FromUniqueId(uniqueId), modifier, flags, keywords);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        public void DeleteMessage(ImapMessageSet messageSet) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // This calls UpdateFlag directly and skips the Recent and keyword checks in Flag,
            // because the flag is fixed as Deleted and no keywords are given.
            UpdateFlag(messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageInboxIndex">The index of the message in the mail box.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified index is found.</exception>
        public void DeleteMessage(int messageInboxIndex) {
            // A bad index throws from FromInboxIndex before any flag update is attempted.
            UpdateFlag(ImapMessageSet.FromInboxIndex(messageInboxIndex), ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="uniqueId">The unique ID of the message in the mail box.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified unique ID is found.</exception>
        public void DeleteMessage(string uniqueId) {
            UpdateFlag(ImapMessageSet.FromUniqueId(uniqueId), ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Undeletes the specified mail.</summary>
        /// <param name="messageInboxIndex">The index of the mail in inbox.</param>
        public void UndeleteMessage(int messageInboxIndex) {
            UpdateFlag(ImapMessageSet.FromInboxIndex(messageInboxIndex), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Undeletes the specified mail.</summary>
        /// <param name="uniqueId">The unique ID of the mail.</param>
        public void UndeleteMessage(string uniqueId) {
            UpdateFlag(ImapMessageSet.FromUniqueId(uniqueId), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Undeletes all the deleted messages in the mail box.</summary>
        public void UndeleteMessage() {
            // Undeleting everything uses AllMessagesInstance, while Purge uses AllMessages. These
            // are two different members.
            UpdateFlag(ImapMessageSet.AllMessagesInstance, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Undeletes specified messages in the mail box.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        public void UndeleteMessage(ImapMessageSet messageSet) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // Removing Deleted clears only the deleted mark. Other flags on the messages stay as
            // they are.
            UpdateFlag(messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }
        #endregion

        #region Asynchronous Expunge

        /// <summary>
        /// Occurs when an asynchronous <see cref="PurgeAsync(ImapMessageSet,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous PurgeAsync operation completes.")]
        public event AsyncCompletedEventHandler PurgeCompleted;
        /// <summary>
        /// Raises the <see cref="OnPurgeCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
        protected virtual void OnPurgeCompleted(object sender, AsyncCompletedEventArgs e) {
            var exp = PurgeCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }

        /// <summary>
        /// Marks all the deleted messages or the specified messages in the mailbox as expunged.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        public Task PurgeAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, object userState = null) {
            // This mirrors the checks in Purge so that an invalid set throws synchronously instead
            // of failing inside the background operation.
            if (messageSet != null && !messageSet.AllMessagesSet) {
                if (!messageSet.IsUniqueIdSet) {
                    throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
                } else if ((c_BPE & c_FQE & ImapFeatures.UidPlus) == 0) {
                    throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
                }
            }
            // Operation code 5 receives the set as its only argument, and that set may be null.
            return AsyncOperationHelper.RunAsync(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 5, new object[] { messageSet });
        }

        /// <summary>
        /// Marks all the deleted messages or the specified messages in the mailbox as expunged.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        public Task PurgeAsync(ImapMessageSet messageSet, object userState = null) {
            return PurgeAsync(messageSet, OnPurgeCompleted, userState);
        }

        /// <summary>
        /// Marks all the deleted messages or the specified messages in the mailbox as expunged.</summary>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        public Task PurgeAsync(AsyncCompletedEventHandler callback, object userState = null) {
            // The default target is the all-messages set, so the unique-ID and UIDPLUS checks
            // never apply here.
            return PurgeAsync(ImapMessageSet.AllMessages, callback, userState);
        }
        /// <summary>
        /// Marks all the deleted messages or the specified messages in the mailbox as expunged.</summary>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        public Task PurgeAsync(object userState) {
            return PurgeAsync(ImapMessageSet.AllMessages, OnPurgeCompleted, userState);
        }
        /// <summary>
        /// Marks all the deleted messages or the specified messages in the mailbox as expunged.</summary>        
        public Task PurgeAsync() {
            return PurgeAsync(ImapMessageSet.AllMessages, OnPurgeCompleted);
        }
        #endregion
        #region Asynchronous Flag

        /// <summary>
        /// Occurs when an asynchronous <see cref="FlagAsync(ImapMessageSet,ImapFlagModifier,ImapMessageFlags,string[],object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous FlagAsync operation completes.")]
        public event AsyncCompletedEventHandler FlagCompleted;
        /// <summary>
        /// Raises the <see cref="OnFlagCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/>that contains event data.</param>
        protected virtual void OnFlagCompleted(object sender, AsyncCompletedEventArgs e) {
            var exp = FlagCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }
        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>. Note that in some occasions, its value may be adjusted such as when an invalid index or unique ID is provided.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="keywords">The flag keywords.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, AsyncCompletedEventHandler callback, object userState = null) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // This applies the same Recent rule as the synchronous Flag, checked before the
            // operation is queued.
            if ((flags & ImapMessageFlags.Recent) != 0) {
                throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
            }

            // Keywords may be null here, since the overloads without keywords pass null.
            SecurityUtil.VerifyKeywords(keywords);
            // Operation code 18 expects { messageSet, modifier, flags, keywords } in that order.
            // DeleteMessageAsync reuses the same code and layout.
            return AsyncOperationHelper.RunAsync(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 18, new object[] { messageSet, modifier, flags, keywords });
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>. Note that in some occasions, its value may be adjusted such as when an invalid index or unique ID is provided.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="keywords">The flag keywords.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, object userState = null) {

            return FlagAsync(messageSet, modifier, flags, keywords, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>. Note that in some occasions, its value may be adjusted such as when an invalid index or unique ID is provided.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState = null) {
            return FlagAsync(messageSet, modifier, flags, null, callback, userState);
        }
        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageSet">The target message(s) specified using an <see cref="ImapMessageSet"/>. Note that in some occasions, its value may be adjusted such as when an invalid index or unique ID is provided.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, object userState = null) {
            return FlagAsync(messageSet, modifier, flags, null, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageInboxIndex">The target message specified using its <see cref="Inbox"/> index.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState = null) {
            return FlagAsync(ImapMessageSet.FromInboxIndex(messageInboxIndex), modifier, flags, null, callback, userState);
        }
        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="messageInboxIndex">The target message specified using its <see cref="Inbox"/> index.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified index in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, object userState = null) {
            return FlagAsync(messageInboxIndex, modifier, flags, OnFlagCompleted, userState);
        }

        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="uniqueId">The target message specified using its unique ID.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified unique ID in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState = null) {
            return FlagAsync(ImapMessageSet.FromUniqueId(uniqueId), modifier, flags, null, callback, userState);
        }
        /// <summary>
        /// Updates mail flags of the message(s).</summary>
        /// <param name="uniqueId">The target message specified using its unique ID.</param>
        /// <param name="modifier">Determines whether flags should be replaced, added or removed.</param>
        /// <param name="flags">Flags to be updated.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message is associated with the specified unique ID in <see cref="Inbox"/>.</exception>
        /// <exception cref="ArgumentException">The 'Recent' flag cannot be set by the client.</exception>
        public Task FlagAsync(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, object userState = null) {
            return FlagAsync(uniqueId, modifier, flags, OnFlagCompleted, userState);
        }
        #endregion

        #region Asynchronous Delete 

        /// <summary>
        /// Occurs when an asynchronous <see cref="DeleteMessageAsync(ImapMessageSet,object)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DeleteMessageAsync operation completes.")]
        public event AsyncCompletedEventHandler DeleteMessageCompleted;
        /// <summary>
        /// Raises the <see cref="OnDeleteMessageCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/>that contains event data.</param>
        protected virtual void OnDeleteMessageCompleted(object sender, AsyncCompletedEventArgs e) {
            var exp = DeleteMessageCompleted;
            if (exp != null) {
                exp(sender, e);
            }
        }
        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        /// <exception cref="ArgumentOutOfRangeException"> messageSet is not associated with any message in inbox/outbox folder.</exception>
        public Task DeleteMessageAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, object userState = null) {

            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // This reuses the flag operation (code 18) with Add and Deleted and a null keyword
            // array. Completion goes to the callback given here, not to FlagCompleted. The Recent
            // and keyword checks are skipped because the flag values are fixed.
            return AsyncOperationHelper.RunAsync(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 18, new object[] { messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted, null });
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageSet">The message set that represents one or more message.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is null reference.</exception>
        /// <exception cref="ArgumentOutOfRangeException"> messageSet is not associated with any message in inbox/outbox folder.</exception>
        public Task DeleteMessageAsync(ImapMessageSet messageSet, object userState = null) {
            return DeleteMessageAsync(messageSet, OnDeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="uniqueId">The unique ID of the message in the mail box.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified unique ID is found.</exception>
        public Task DeleteMessageAsync(string uniqueId, AsyncCompletedEventHandler callback, object userState = null) {

            // An unknown unique ID throws from FromUniqueId before the operation is queued.
            return DeleteMessageAsync(ImapMessageSet.FromUniqueId(uniqueId), callback, userState);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="uniqueId">The unique ID of the message in the mail box.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified unique ID is found.</exception>
        public Task DeleteMessageAsync(string uniqueId, object userState = null) {

            return DeleteMessageAsync(uniqueId, OnDeleteMessageCompleted, userState);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageInboxIndex">The index of the message in the mail box.</param>
        /// <param name="callback">A user-defined method that is invoked upon async operation completion. Note that it has to be a static method.</param>
        /// <param name="userState">A user-defined object that is passed to the method described by the callback delegate.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified index is found.</exception>
        public Task DeleteMessageAsync(int messageInboxIndex, AsyncCompletedEventHandler callback, object userState = null) {

            // An out-of-range index throws from FromInboxIndex before the operation is queued.
            return DeleteMessageAsync(ImapMessageSet.FromInboxIndex(messageInboxIndex), callback, userState);
        }

        /// <summary>
        /// Marks the specified message as deleted.</summary>
        /// <param name="messageInboxIndex">The index of the message in the mail box.</param>
        /// <param name="userState">A user-defined object that is passed to the method.</param>
        /// <exception cref="ArgumentOutOfRangeException">No message with the specified index is found.</exception>
        public Task DeleteMessageAsync(int messageInboxIndex, object userState = null) {

            return DeleteMessageAsync(messageInboxIndex, OnDeleteMessageCompleted, userState);
        }
        #endregion 
    }
}
