using System;
using System.ComponentModel;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Globalization;
using System.Diagnostics;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages.
	/// In addition to managing e-mail messages, it also allows you to manage IMAP mailbox easily.
	/// </summary>
	public partial class ImapClient : Component
	{
        /// <summary>
        /// Occurs after a BeginGetMailboxInfo call has been completed.
        /// </summary>
        [Description("Occurs after a BeginGetMailboxInfo call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> GetMailboxInfoCompleted
        {
            // The event is stored in a separately declared delegate field. Add and remove only
            // combine and remove handlers, so the On... method must read that same field.
            add { ao += value; }
            remove { ao -= value; }
        }

        /// <summary>
        /// Raises the GetMailboxInfoCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginGetMailboxInfo returned object.
        /// </param>
        protected virtual void OnGetMailboxInfoCompleted(IAsyncResult asyncResult)
        {
            // When no handler is attached, nothing is created or dispatched, and the completion
            // can only be seen through the IAsyncResult or a caller-supplied callback.
            if (null != this.ao)
            {
                if (null != this.c_FPC)
                {
                    // When c_FPC is set, the handlers are handed to its BeginInvoke with the
                    // sender and a new event-args object instead of being called here. The call is
                    // then not made on the thread that finished the operation. Every
                    // On...Completed method below follows this same pattern.
                    this.c_FPC.BeginInvoke(this.ao,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    // With no c_FPC, handlers run directly on whatever thread invokes this
                    // callback. An exception from a handler then surfaces on that thread.
                    this.ao(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// Begins an asynchronous operation to get information about the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the folder.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginGetMailboxInfo(string folder, AsyncCallback callback, object state)
        {
            // Null and empty names are rejected here, on the caller's thread, before any
            // background work starts. A name made only of spaces is not rejected.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            #region Require

            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }

            #endregion

            // The method is looked up by name and exact parameter types. If GetMailboxInfo is
            // renamed or its signature changes, GetMethod returns null. EndGetMailboxInfo must
            // keep using the same name and type list so both ends refer to the same method.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("GetMailboxInfo",
                new Type[] { typeof(string) }),
                new object[] { folder });
        }

        /// <summary>
        /// Begins an asynchronous operation to get information about the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the folder.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginGetMailboxInfo(string folder, object state)
        {
            // Uses OnGetMailboxInfoCompleted as the callback, so results reach
            // GetMailboxInfoCompleted subscribers. A caller who needs its own callback must use
            // the overload that takes one.
            return this.BeginGetMailboxInfo(folder, 
                new AsyncCallback(this.OnGetMailboxInfoCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to get information about the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the folder.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginGetMailboxInfo(string folder)
        {
            return this.BeginGetMailboxInfo(folder,
                new AsyncCallback(this.OnGetMailboxInfoCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to get information about the specified mailbox.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public Mailbox EndGetMailboxInfo(IAsyncResult asyncResult)
        {
            // The result comes back as object and is cast to Mailbox, so GetMailboxInfo(string)
            // must keep returning a Mailbox or this cast throws.
            return (Mailbox)EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("GetMailboxInfo",
                new Type[] { typeof(string) }));
        }

        /// <summary>
        /// Occurs after a BeginPurge call has been completed.
        /// </summary>
        [Description("Occurs after a BeginPurge call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> PurgeCompleted
        {
            // The PurgeCompleted handlers are kept in ap, which OnPurgeCompleted reads.
            add { ap += value; }
            remove { ap -= value; }
        }

        /// <summary>
        /// Raises the PurgeCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginPurge returned object.
        /// </param>
        protected virtual void OnPurgeCompleted(IAsyncResult asyncResult)
        {
            if (null != this.ap)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.ap,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.ap(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to compress messages that selected with ImapMessageIdSet
        /// class in a folder.
        /// </summary>
        /// <param name="messageIdSet">A list of identifiers of the messages to remove.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge(ImapMessageIdSet messageIdSet, AsyncCallback callback, object state)
        {
            // No argument checks are made here. A null messageIdSet is passed on as is, and the
            // parameterless overloads rely on this to purge without a message set.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("Purge", new Type[] { typeof(ImapMessageIdSet) }),
                new object[] { messageIdSet });
        }

        /// <summary>
        /// Begins an asynchronous operation to compress messages that selected with ImapMessageIdSet
        /// class in a folder.
        /// </summary>
        /// <param name="messageIdSet">A list of identifiers of the messages to remove.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge(ImapMessageIdSet messageIdSet, object state)
        {
            return this.BeginPurge(messageIdSet,
                new AsyncCallback(this.OnPurgeCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to compress messages that selected with ImapMessageIdSet
        /// class in a folder.
        /// </summary>
        /// <param name="messageIdSet">A list of identifiers of the messages to remove.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge(ImapMessageIdSet messageIdSet)
        {
            return this.BeginPurge(messageIdSet,
                new AsyncCallback(this.OnPurgeCompleted), null);
        }
        /// <summary>
        /// Begins an asynchronous operation to compress the messages that has been
        /// selected by the user for removing in a folder.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge(AsyncCallback callback, object state)
        {
            // The null is cast-free only because this call has exactly three arguments, which
            // selects the ImapMessageIdSet overload. Adding another three-argument overload whose
            // first parameter is a reference type would make this call ambiguous.
            return this.BeginPurge(null, callback, state);
        }
        /// <summary>
        /// Begins an asynchronous operation to compress the messages that has been
        /// selected by the user for removing in a folder.
        /// </summary>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge(object state)
        {
            return this.BeginPurge(
                new AsyncCallback(this.OnPurgeCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to compress the messages that has been
        /// selected by the user for removing in a folder.
        /// </summary>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginPurge()
        {
            return this.BeginPurge(
                new AsyncCallback(this.OnPurgeCompleted), null);
        }

        /// <summary>
        /// Ends an asynchronous operation to compress messages that selected with ImapMessageIdSet
        /// class in a folder.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndPurge(IAsyncResult asyncResult)
        {
            // Purge returns nothing useful to the caller, so the result is discarded. Ending still
            // matters because it is where the operation's outcome is observed.
            this.EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("Purge", new Type[] { typeof(ImapMessageIdSet) }));
        }

        /// <summary>
        /// Occurs after a BeginReadResponse call has been completed.
        /// </summary>
        [Description("Occurs after a BeginReadResponse call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> ReadResponseCompleted
        {
            // The ReadResponseCompleted handlers are kept in aq, which OnReadResponseCompleted
            // reads.
            add { aq += value; }
            remove { aq -= value; }
        }

        /// <summary>
        /// Raises the ReadResponseCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginReadResponse returned object.
        /// </param>
        protected virtual void OnReadResponseCompleted(IAsyncResult asyncResult)
        {
            if (null != this.aq)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.aq,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.aq(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        
        /// <summary>
        /// Begins an asynchronous read of the server reponse.
        /// This is an end-user method.
        /// <para>
        /// The server periodically sends untagged messages to provide information, such as updated
        /// flags values, that the client should know about. This method can be used to receive these
        /// messages.
        /// </para>
        /// </summary>
		/// <param name="callback">
		/// An AsyncCallback delegate that references the method to invoke when the operation is
		/// complete.
		/// </param>
		/// <param name="state">
		/// A user-defined Object that is passed to the callback procedure. Retrieve this object from
		/// within the callback procedure using the AsyncState property.
		/// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginReadResponse(AsyncCallback callback, object state)
        {
            // ReadResponse takes no arguments, so Type.EmptyTypes selects the parameterless
            // overload and an empty argument array is passed.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("ReadResponse",
                    Type.EmptyTypes),
                new object[0]);
        }
        /// <summary>
        /// Begins an asynchronous read of the server reponse.
        /// This is an end-user method.
        /// <para>
        /// The server periodically sends untagged messages to provide information, such as updated
        /// flags values, that the client should know about. This method can be used to receive these
        /// messages.
        /// </para>
        /// </summary>
		/// <param name="state">
		/// A user-defined Object that is passed to the callback procedure. Retrieve this object from
		/// within the callback procedure using the AsyncState property.
		/// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginReadResponse(object state)
        {
            return this.BeginReadResponse(
                new AsyncCallback(this.OnReadResponseCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous read of the server reponse.
        /// This is an end-user method.
        /// <para>
        /// The server periodically sends untagged messages to provide information, such as updated
        /// flags values, that the client should know about. This method can be used to receive these
        /// messages.
        /// </para>
        /// </summary>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginReadResponse()
        {
            return this.BeginReadResponse(
                new AsyncCallback(this.OnReadResponseCompleted), null);
        }
        
        /// <summary>
        /// Ends an asynchronous read of the response.
        /// This is an end-user method.
        /// <para>
        /// The server periodically sends untagged messages to provide information, such as updated
        /// flags values, that the client should know about. This method can be used to receive these
        /// messages.
        /// </para>
        /// </summary>
		/// <param name="asyncResult">
		/// An IAsyncResult that stores state information and any user defined data for this
		/// asynchronous operation.
		/// </param>
		/// <returns>The response read from the server.</returns>
		public ImapResponse EndReadResponse(IAsyncResult asyncResult)
		{
			// The cast requires the parameterless ReadResponse to keep returning an ImapResponse.
			return (ImapResponse)this.EndAsynchronousOperation(asyncResult,
				typeof(ImapClient).GetMethod("ReadResponse",
					Type.EmptyTypes));
		}

        /// <summary>
        /// Occurs after a BeginRenameMailbox call has been completed.
        /// </summary>
        [Description("Occurs after a BeginRenameMailbox call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> RenameMailboxCompleted
        {
            // The RenameMailboxCompleted handlers are kept in ar, which OnRenameMailboxCompleted
            // reads.
            add { ar += value; }
            remove { ar -= value; }
        }

        /// <summary>
        /// Raises the RenameMailboxCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginRenameMailbox returned object.
        /// </param>
        protected virtual void OnRenameMailboxCompleted(IAsyncResult asyncResult)
        {
            if (null != this.ar)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.ar,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.ar(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }
        /// <summary>
        /// Begins an asynchronous rename of an existing mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox to be modified.</param>
        /// <param name="newFolderName">The new name of the mailbox.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginRenameMailbox(string folder, string newFolderName,
            AsyncCallback callback, object state)
        {
            #region Requirements

            // Both names are checked for null and for zero length before anything is started.
            // Either failure throws on the caller's thread. Identical old and new names are not
            // rejected here.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }

            if (newFolderName == null)
            {
                throw new ArgumentNullException("newFolderName");
            }

            if (newFolderName.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "newFolderName");
            }

            #endregion

            // The two strings are passed in the order folder, newFolderName, which must match the
            // parameter order of RenameMailbox(string, string).
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("RenameMailbox",
                new Type[] { typeof(string), typeof(string) }),
                new object[] { folder, newFolderName });
        }
        /// <summary>
        /// Begins an asynchronous rename of an existing mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox to be modified.</param>
        /// <param name="newFolderName">The new name of the mailbox.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginRenameMailbox(string folder, string newFolderName, object state)
        {
            return this.BeginRenameMailbox(folder, newFolderName,
                new AsyncCallback(this.OnRenameMailboxCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous rename of an existing mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox to be modified.</param>
        /// <param name="newFolderName">The new name of the mailbox.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginRenameMailbox(string folder, string newFolderName)
        {
            return this.BeginRenameMailbox(folder, newFolderName,
                new AsyncCallback(this.OnRenameMailboxCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to rename an existing mailbox.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndRenameMailbox(IAsyncResult asyncResult)
        {
            this.EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("RenameMailbox",
                new Type[] { typeof(string), typeof(string) }));
        }

        /// <summary>
        /// Occurs after a BeginSendCommand call has been completed.
        /// </summary>
        [Description("Occurs after a BeginSendCommand call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> SendCommandCompleted
        {
            // The SendCommandCompleted handlers are kept in at, which OnSendCommandCompleted
            // reads.
            add { at += value; }
            remove { at -= value; }
        }

        /// <summary>
        /// Raises the SendCommandCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginSendCommand returned object.
        /// </param>
        protected virtual void OnSendCommandCompleted(IAsyncResult asyncResult)
        {
            if (null != this.at)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.at,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.at(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to send an IMAP command to server.
        /// </summary>
        /// <param name="command">A command to be sent.</param>
        /// <param name="parameters">IMAP command parameter array.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSendCommand(string command, object[] parameters,
            AsyncCallback callback, object state)
        {
            #region Requirements

            // A null or empty command is rejected. A null parameters array is also rejected, but
            // an empty array is accepted and means a command without parameters.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (command.Length == 0)
            {
                throw new ArgumentException("Command has zero length.", "command");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            #endregion

            // The type list uses object[] so the lookup finds SendCommand(string, object[]). The
            // parameters array is wrapped as one element of the argument array, not spread out.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("SendCommand", new Type[] { typeof(string), typeof(object[])}),
                new object[] { command, parameters });
        }
        /// <summary>
        /// Begins an asynchronous operation to send an IMAP command to server.
        /// </summary>
        /// <param name="command">A command to be sent.</param>
        /// <param name="parameters">IMAP command parameter array.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSendCommand(string command, object[] parameters, object state)
        {
            return this.BeginSendCommand(command, parameters,
                new AsyncCallback(this.OnSendCommandCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to send an IMAP command to server.
        /// </summary>
        /// <param name="command">A command to be sent.</param>
        /// <param name="parameters">IMAP command parameter array.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSendCommand(string command, object[] parameters)
        {
            return this.BeginSendCommand(command, parameters,
                new AsyncCallback(this.OnSendCommandCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to send an IMAP command to server.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndSendCommand(IAsyncResult asyncResult)
        {
            // Must use the same name and type list as BeginSendCommand, or
            // EndAsynchronousOperation is given a different method than the one that was started.
            this.EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("SendCommand",
                    new Type[] { typeof(string), typeof(object[])}));
        }

        /// <summary>
        /// Occurs after a BeginSubscribe call has been completed.
        /// </summary>
        [Description("Occurs after a BeginSubscribe call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> SubscribeCompleted
        {
            // The SubscribeCompleted handlers are kept in au, which OnSubscribeCompleted reads.
            add { au += value; }
            remove { au -= value; }
        }

        /// <summary>
        /// Raises the SubscribeCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginSubscribe returned object.
        /// </param>
        protected virtual void OnSubscribeCompleted(IAsyncResult asyncResult)
        {
            if (null != this.au)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.au,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.au(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to subscribe to the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSubscribe(string folder, AsyncCallback callback, object state)
        {
            #region Requirements

            // Null and empty folder names are rejected before the operation starts.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }

            #endregion

            // Resolves Subscribe(string). EndSubscribe repeats the same lookup, so both must
            // change together.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("Subscribe",
                new Type[] { typeof(string) }),
                new object[] { folder });
        }
        /// <summary>
        /// Begins an asynchronous operation to subscribe to the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSubscribe(string folder, object state)
        {
            // The callback is OnSubscribeCompleted, so SubscribeCompleted fires when the operation
            // ends.
            return this.BeginSubscribe(folder, new AsyncCallback(OnSubscribeCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to subscribe to the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSubscribe(string folder)
        {
            return this.BeginSubscribe(folder, new AsyncCallback(OnSubscribeCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to subscribe to the specified mailbox.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndSubscribe(IAsyncResult asyncResult)
        {
            this.EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("Subscribe",
                new Type[] { typeof(string) }));
        }

        /// <summary>
        /// Occurs after a BeginUnsubscribe call has been completed.
        /// </summary>
        [Description("Occurs after a BeginUnsubscribe call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> UnsubscribeCompleted
        {
            // The UnsubscribeCompleted handlers are kept in av, which OnUnsubscribeCompleted
            // reads.
            add { av += value; }
            remove { av -= value; }
        }

        /// <summary>
        /// Raises the UnsubscribeCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginUnsubscribe returned object.
        /// </param>
        protected virtual void OnUnsubscribeCompleted(IAsyncResult asyncResult)
        {
            if (null != this.av)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.av,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.av(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to unsubscribe from the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginUnsubscribe(string folder, AsyncCallback callback, object state)
        {
            #region Requirements

            // Null and empty folder names are rejected before the operation starts.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }

            #endregion

            // Resolves Unsubscribe(string). EndUnsubscribe repeats the same lookup, so both must
            // change together.
            return this.BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("Unsubscribe",
                new Type[] { typeof(string) }),
                new object[] { folder });
        }
        /// <summary>
        /// Begins an asynchronous operation to unsubscribe from the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginUnsubscribe(string folder, object state)
        {
            // The callback is OnUnsubscribeCompleted, so UnsubscribeCompleted fires when the
            // operation ends.
            return this.BeginUnsubscribe(folder, new AsyncCallback(OnUnsubscribeCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to unsubscribe from the specified mailbox.
        /// </summary>
        /// <param name="folder">The name of the mailbox.</param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginUnsubscribe(string folder)
        {
            return this.BeginUnsubscribe(folder, new AsyncCallback(OnUnsubscribeCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to unsubscribe from the specified mailbox.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndUnsubscribe(IAsyncResult asyncResult)
        {
            this.EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("Unsubscribe",
                new Type[] { typeof(string) }));
        }

        /// <summary>
        /// Occurs after a BeginSetMailboxCheckpoint call has been completed.
        /// </summary>
        [Description("Occurs after a BeginSetMailboxCheckpoint call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> SetMailboxCheckpointCompleted
        {
            // The SetMailboxCheckpointCompleted handlers are kept in aw, which
            // OnSetMailboxCheckpointCompleted reads.
            add { aw += value; }
            remove { aw -= value; }
        }

        /// <summary>
        /// Raises the SetMailboxCheckpointCompleted event.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that contains the user state and the link to the corresponding
        /// BeginSetMailboxCheckpoint returned object.
        /// </param>
        protected virtual void OnSetMailboxCheckpointCompleted(IAsyncResult asyncResult)
        {
            if (null != this.aw)
            {
                if (null != this.c_FPC)
                {
                    this.c_FPC.BeginInvoke(this.aw,
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    this.aw(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to set a new checkpoint on the checkpoint timer of
        /// the selected mailbox.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to invoke when the operation is 
        /// complete.
        /// </param>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSetMailboxCheckpoint(AsyncCallback callback, object state)
        {
            // SetMailboxCheckpoint takes no arguments. Type.EmptyTypes picks the parameterless
            // overload and an empty array is passed, so there is nothing to validate.
            return BeginAsynchronousOperation(callback, state,
                typeof(ImapClient).GetMethod("SetMailboxCheckpoint",
                Type.EmptyTypes),
                new object[]{});
        }
        /// <summary>
        /// Begins an asynchronous operation to set a new checkpoint on the checkpoint timer of
        /// the selected mailbox.
        /// </summary>
        /// <param name="state">
        /// A user-defined Object that is passed to the callback procedure. Retrieve this object from
        /// within the callback procedure using the AsyncState property.
        /// </param>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSetMailboxCheckpoint(object state)
        {
            return this.BeginSetMailboxCheckpoint(
                new AsyncCallback(this.OnSetMailboxCheckpointCompleted), state);
        }
        /// <summary>
        /// Begins an asynchronous operation to set a new checkpoint on the checkpoint timer of
        /// the selected mailbox.
        /// </summary>
        /// <returns>An IAsyncResult object containing information about the asynchronous operation.</returns>
        public IAsyncResult BeginSetMailboxCheckpoint()
        {
            return this.BeginSetMailboxCheckpoint(
                new AsyncCallback(this.OnSetMailboxCheckpointCompleted), null);
        }
        /// <summary>
        /// Ends an asynchronous operation to set a new checkpoint on the checkpoint timer of
        /// the selected mailbox.
        /// </summary>
        /// <param name="asyncResult">
        /// An IAsyncResult that stores state information and any user defined data for this
        /// asynchronous operation.
        /// </param>
        public void EndSetMailboxCheckpoint(IAsyncResult asyncResult)
        {
            // Must match the lookup in BeginSetMailboxCheckpoint. The result is discarded because
            // the method returns nothing useful.
            EndAsynchronousOperation(asyncResult,
                typeof(ImapClient).GetMethod("SetMailboxCheckpoint",
                Type.EmptyTypes));
        }

        #region Command, response events

        /// <summary>
        /// Occurs when a command has been sent to or a response is received
        /// from the server.
        /// </summary>
        [Description("Occurs when a command has been sent to or a response is received from the server.")]
        public event CommandResponseEventHandler CommandResponse
        {
            // One handler list in ax serves commands and responses alike, and all four OnCommand
            // and OnResponse helpers raise it.
            add { ax += value; }
            remove { ax -= value; }
        }
        
        /// <summary>
        /// Fires the 'CommandResponse' event.
        /// </summary>
        /// <param name="e">[in] A <see cref="CommandResponseEventArgs"/> that contains the event data.</param>
        protected virtual void OnCommandResponse(CommandResponseEventArgs e)
        {
            // Handlers run synchronously on the calling thread. Unlike the completion events, this
            // is never routed through c_FPC.
            if (this.ax != null)
            {
                this.ax(this, e);
            }
        }

		/// <summary>
		/// Every response line is traced before the event is raised, so tracing happens even when
		/// no CommandResponse handler is attached.
		/// </summary>
		private void OnResponse(string str)
		{
			TraceMessage(TraceEventType.Information, TraceMessageType.Response, str);

            if (this.ax != null)
            {
                // The command slot is passed as null so handlers can tell a response from a
                // command by which of the two strings is set. The string cast picks the string
                // overload of the constructor, since a bare null would be ambiguous.
                this.ax(this, new CommandResponseEventArgs((string)null, str));
            }
        }

		/// <summary>
		/// Same as the string overload, except the text comes from
		/// IMAPResponseFormatter.MessageText for the code. Handlers receive that text, never the
		/// number.
		/// </summary>
		private void OnResponse(int code)
		{
			string str = IMAPResponseFormatter.MessageText(code);

			TraceMessage(TraceEventType.Information, TraceMessageType.Response, str);

            if (this.ax != null)
            {
                this.ax(this, new CommandResponseEventArgs((string)null, str));
            }
        }

        /// <summary>
        /// Every command line is traced before the event is raised, so tracing happens even when no
        /// CommandResponse handler is attached.
        /// </summary>
        private void OnCommand(string str)
		{
			TraceMessage(TraceEventType.Information, TraceMessageType.Command, str);

            if (this.ax != null)
            {
                // The response slot is null here, the reverse of OnResponse, so a handler can tell
                // which way the line went.
                this.ax(this, new CommandResponseEventArgs(str, (string)null));
            }
        }

        /// <summary>
        /// The text for the code comes from IMAPResponseFormatter.MessageText and is reported as a
        /// command, not a response, even though it uses the same formatter as OnResponse(int).
        /// </summary>
        private void OnCommand(int code)
		{
			string str = IMAPResponseFormatter.MessageText(code);

			TraceMessage(TraceEventType.Information, TraceMessageType.Command, str);

            if (this.ax != null)
            {
                this.ax(this, new CommandResponseEventArgs(str, (string)null));
            }
        }


		#endregion

        #region ListProcessing
        
        /// <summary>
        /// Occurs when a response line from the IMAP server is processed.
        /// </summary>
		[Description("Occurs when a response line from the IMAP server is processed.")]
		public event ImapListProcessingEventHandler ListProcessing
		{
			// The ListProcessing handlers are kept in ay, which OnListProcessing reads.
			add { ay += value; }
			remove { ay -= value; }
		}
        
        /// <summary>
        /// Fires the 'ListProcessing' event.
        /// </summary>
        protected virtual void OnListProcessing(ImapListProcessingEventArgs e)
        {
            // Handlers run synchronously on the thread that processes the response line, and are
            // not routed through c_FPC.
            if (null != this.ay)
            {
                this.ay(this, e);
            }
        }
        
        #endregion
        #region StateChanged
		
		/// <summary>
		/// Occurs when the state of the ImapClient object is changed.
		/// </summary>
		[Description("Occurs when the state of the ImapClient object is changed.")]
		public event MailClientStateChangedEventHandler StateChanged
		{
			// The StateChanged handlers are kept in az, which OnStateChanged reads.
			add { az += value; }
			remove { az -= value; }
		}

        
        /// <summary>
        /// Fires the 'StateChanged' event. You can override the 'OnStateChanged' to 
        /// perform additional processing. If so, be sure to call the 
        /// base method before returning.
        /// </summary>
        protected virtual void OnStateChanged(MailClientStateChangedEventArgs e)
        {
            // Handlers run synchronously on the thread that changes the state, and are not routed
            // through c_FPC. An override that skips this base call stops StateChanged from firing.
            if (null != this.az)
            {
                this.az(this, e);
            }
        }


		#endregion
	}
}
