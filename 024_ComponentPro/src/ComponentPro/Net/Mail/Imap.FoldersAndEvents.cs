using System;
using System.IO;
using ComponentPro.Security;
using ComponentPro.Diagnostics;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.Net.Mail
{
	public partial class Imap : Component
	{
		#region Async methods

		///<summary>
		///Downloads a message asynchronously.
		///</summary>
		///<remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>.  
		/// </remarks>
		///<seealso cref="Imap.DownloadImapMessageAsync(string, ImapEnvelopeParts)"/>
		public Task<ImapMessage> DownloadImapMessageAsync(
			int messageInboxIndex,
			ImapEnvelopeParts parts)
		{
			return DownloadImapMessageAsync(messageInboxIndex, parts, OnDownloadImapMessageCompleted, null);
		}

		/// <summary>
		/// Downloads a message asynchronously.
		/// </summary>
		/// <param name="uniqueId">The unique identifier of the message to download.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		/// <remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>.   
		/// </remarks>
		/// <seealso cref="Imap.DownloadImapMessageAsync(int,ImapEnvelopeParts)"/>
		/// <seealso cref="Imap.DownloadImapMessageAsync(string, ImapEnvelopeParts)"/>
		public Task<ImapMessage> DownloadImapMessageAsync(string uniqueId, ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessage> callback, object userState)
		{
			return AsyncHelper.RunAsync<ImapMessage>(this, callback, userState, InvokeAsyncMethod, 35, new object[] { uniqueId, parts });
		}

		///<summary>
		///Downloads a message asynchronously.
		///</summary>
		/// <param name="uniqueId">The unique identifier of the message to download.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		///<remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>.   
		/// </remarks>
		///<seealso cref="Imap.DownloadImapMessageAsync(int,ImapEnvelopeParts)"/>
		///<seealso cref="Imap.DownloadImapMessageAsync(string, ImapEnvelopeParts)"/>
		public Task<ImapMessage> DownloadImapMessageAsync(
			string uniqueId,
			ImapEnvelopeParts parts,
			object userState)
		{
			return DownloadImapMessageAsync(uniqueId, parts, OnDownloadImapMessageCompleted, userState);
		}

		///<summary>
		///Downloads a message asynchronously.
		///</summary>
		/// <param name="uniqueId">The unique identifier of the message to download.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		///<remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>.   
		/// </remarks>
		///<seealso cref="Imap.DownloadImapMessageAsync(int,ImapEnvelopeParts)"/>
		public Task<ImapMessage> DownloadImapMessageAsync(
			string uniqueId,
			ImapEnvelopeParts parts)
		{
			return DownloadImapMessageAsync(uniqueId, parts, OnDownloadImapMessageCompleted, null);
		}
		#endregion Async methods

		#region Events

		/// <summary>
		/// Raised each time a command is executed.
		/// </summary>
		public event CommandResponseEventHandler CommandResponse
		{
			add { commandResponseHandler += value; }
			remove { commandResponseHandler -= value; }
		}

		/// <summary>
		/// Raises the CommandResponse event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
		{
			CommandResponseEventHandler handler = commandResponseHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		/// <summary>
		/// Raised before retrieving the information about the messages in a mailbox.
		/// </summary>
		public event ImapListProcessingEventHandler ListProcessing
		{
			add { listProcessingHandler += value; }
			remove { listProcessingHandler -= value; }
		}

		/// <summary>
		/// Raises the ListProcessing event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnListProcessing(object sender, ImapListProcessingEventArgs e)
		{
			ImapListProcessingEventHandler handler = listProcessingHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		/// <summary>
		/// Raised each time the state changes.
		/// </summary>
		public event MailClientStateChangedEventHandler StateChanged
		{
			add { stateChangedHandler += value; }
			remove { stateChangedHandler -= value; }
		}

		/// <summary>
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnStateChanged(object sender, MailClientStateChangedEventArgs e)
		{
			MailClientStateChangedEventHandler handler = stateChangedHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		/// <summary>
		/// Raised to report the progress of a transfer.
		/// </summary>
		public event EventHandler<ImapProgressEventArgs> Progress
		{
			add { progressHandler += value; }
			remove { progressHandler -= value; }
		}
		/// <summary>
		/// Raises the Progress event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnProgress(object sender, ImapProgressEventArgs e)
		{
			EventHandler<ImapProgressEventArgs> handler = progressHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		private void RaiseProgress(MailMessage message, Stream stream, int transferred, int total, int progressPercentage)
		{
			OnProgress(this, new ImapProgressEventArgs(asyncOperation, (ImapTransferState)transferState, transferred, total, progressPercentage, message, stream));
		}

		/// <summary>
		/// Raised to report a change has occured in a mailbox.
		/// </summary>
		/// <remarks>
		/// The server may notify the client about changes in a mailbox outside the command-response transaction. 
		/// This event is raised when such a notification is received; the current operation continues unabated.<br />
		/// You can write the code that is suitable to your needs for this event. For example, you can update 
		/// a counter of messages on a statusbar or setup an alarm to notify the user about an incoming message.
		/// </remarks>
		public event ImapUpdateEventHandler Update
		{
			add { updateHandler += value; }
			remove { updateHandler -= value; }
		}

		/// <summary>
		/// Raises the Update event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnUpdate(object sender, ImapUpdateEventArgs e)
		{
			ImapUpdateEventHandler handler = updateHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		/// <summary>
		/// Occurs when we receive a certificate during SSL negotiation.
		/// </summary>
		/// <remarks>
		/// This event fires while the SSL connection negotiation is in progress. You can accept or reject a certificate 
		/// from your event handler by setting the 
		/// <see cref="CertificateReceivedEventArgs.Accept"/> 
		/// property of the <see cref="CertificateReceivedEventArgs"/> object.
		/// </remarks>
		public event CertificateReceivedEventHandler CertificateReceived
		{
			add { certificateReceivedHandler += value; }
			remove { certificateReceivedHandler -= value; }
		}

		/// <summary>
		/// Raises the CertificateReceived event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCertificateReceived(object sender, CertificateReceivedEventArgs e)
		{
			CertificateReceivedEventHandler handler = certificateReceivedHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
			else
			{
				// We reject by default.
				e.Accept = false;
			}
		}

		/// <summary>
		/// Occurs when we need to send a certificate during SSL negotiation.
		/// </summary>
		/// <remarks>
		/// This event fires while the SSL connection negotiation is in progress. You can select a certificate 
		/// from your event handler.
		/// </remarks>
		public event CertificateRequiredEventHandler CertificateRequired
		{
			add { certificateRequiredHandler += value; }
			remove { certificateRequiredHandler -= value; }
		}

		/// <summary>
		/// Raises the CertificateRequired event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCertificateRequired(object sender, CertificateRequiredEventArgs e)
		{
			CertificateRequiredEventHandler handler = certificateRequiredHandler;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate
															{ handler(sender, e); },
				                                      null);
			}
		}

		#region SyncContext

		private void ReportResponse(string response)
		{
			WriteTrace(TraceEventType.Verbose, MailTraceSource.C, response);

			OnCommandResponse(this, new CommandResponseEventArgs(null, response, asyncOperation));
		}

		private void ReportResponse(int id)
		{
			string response = ImapUtil.FormatLength(id);

			WriteTrace(TraceEventType.Verbose, MailTraceSource.C, response);

			OnCommandResponse(this, new CommandResponseEventArgs(null, response, asyncOperation));
		}

		private void ReportCommand(string command)
		{
			WriteTrace(TraceEventType.Verbose, MailTraceSource.B, command);

			OnCommandResponse(this, new CommandResponseEventArgs(command, null, asyncOperation));
		}

		private void ReportCommand(int id)
		{
			string command = ImapUtil.FormatLength(id);

			WriteTrace(TraceEventType.Verbose, MailTraceSource.B, command);

			OnCommandResponse(this, new CommandResponseEventArgs(command, null, asyncOperation));
		}

		private void ReportStateChange(MailClientState oldState, MailClientState newState)
		{
			WriteTrace(TraceEventType.Verbose, MailTraceSource.A,
				  "State changed from '{0}' to '{1}'.",
				  oldState, newState);

			OnStateChanged(this, new MailClientStateChangedEventArgs(asyncOperation, oldState, newState));
		}

		private void RaiseQueuedUpdates()
		{
			try
			{
				if (updateHandler != null)
				{
					while (pendingUpdates.Count > 0)
					{
						ImapUpdateEventArgs args = (ImapUpdateEventArgs) pendingUpdates.Dequeue();
						OnUpdate(this, args);
					}
				}
			}
			finally
			{
				pendingUpdates.Clear();
			}
		}

		#endregion //SyncContext

		#endregion Events

		#region Synchronous methods

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>A collection containing the search results.</returns>
		/// <remarks>
		/// <para>The method returns the result as an <see cref="ImapMessageCollection" /> instance. </para>
		/// <para>The set of parameters used to configure this method are
		/// in the form of <see cref="ImapCriterion" /> instances.</para>
		/// </remarks>
		public ImapMessageCollection ListMessages(ImapMessageSet messageSet, ImapEnvelopeParts parts, params ImapCriterion[] parameters)
		{
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (parts == (ImapEnvelopeParts)0)
				throw new ArgumentException("No fields specified.", "parts");
			return SearchMessagesCore(messageSet, parts, parameters);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="fields">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>A collection containing the search results.</returns>
		/// <remarks>
		/// <para>The method returns the result as an <see cref="ImapMessageCollection" /> instance. </para>
		/// <para>The set of parameters used to configure this method are
		/// in the form of <see cref="ImapCriterion" /> instances.</para>
		/// </remarks>
		public ImapMessageCollection ListMessages(ImapEnvelopeParts fields, params ImapCriterion[] parameters)
		{
			return ListMessages(ImapMessageSet.All, fields, parameters);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>A collection containing the search results.</returns>
		/// <remarks>
		/// <para>The method retrieves the envelope information of the messages and returns the result as an 
		/// <see cref="ImapMessageCollection" /> instance. </para>
		/// <para>The set of parameters used to configure this method are
		/// in the form of <see cref="ImapCriterion" /> instances.</para>
		/// </remarks>
		public ImapMessageCollection ListMessages(params ImapCriterion[] parameters)
		{
			return ListMessages(ImapMessageSet.All, ImapEnvelopeParts.Envelope, parameters);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <returns>A collection containing the messages.</returns>
		public ImapMessageCollection ListMessages(ImapMessageSet messageSet, ImapEnvelopeParts parts)
		{
			if (parts == (ImapEnvelopeParts)0)
				throw new ArgumentException("No fields specified.", "parts");
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			return ListMessagesCore(messageSet, parts);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <returns>A collection containing the messages.</returns>
		/// <remarks>
		/// <para>This method retrieves the envelope information of the messages.</para>
		/// </remarks>
		public ImapMessageCollection ListMessages(ImapMessageSet messageSet)
		{
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			return ListMessagesCore(messageSet, ImapEnvelopeParts.Envelope);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <returns>A collection containing the messages.</returns>
		public ImapMessageCollection ListMessages(ImapEnvelopeParts parts)
		{
			if (parts == (ImapEnvelopeParts)0)
				throw new ArgumentException("No fields specified.", "parts");
			return ListMessagesCore(ImapMessageSet.All, parts);
		}

		/// <summary>
		/// Gets a list of messages in the currently selected mailbox.
		/// </summary>
		/// <returns>A collection containing the messages.</returns>
		/// <remarks>
		/// <para>This method retrieves the envelope information of the messages.</para>
		/// </remarks>
		public ImapMessageCollection ListMessages()
		{
			return ListMessagesCore(ImapMessageSet.All, ImapEnvelopeParts.Envelope);
		}

		/// <summary>
		/// Determines whether a mailbox exists.
		/// </summary>
		/// <param name="folder">The name of the folder to check.</param>
		/// <returns>Whether the mailbox exists.</returns>
		/// <remarks>
		/// <para>This method throws an <see cref="System.ArgumentException"/> 
		/// if the specified folder name contains the special wildcard characters ("*" and "%").</para>
		/// </remarks>
		public bool FolderExists(string folder)
		{
			if(folder != null && folder.IndexOfAny(s_wildcardChars) >= 0)
				throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
			return FolderExistsCore(folder);
		}

		#region ListFolders

		/// <summary>
		/// Gets a list of the messaging folders specified by the argument.
		/// </summary>
		/// <param name="folder">The mailbox name.</param>
		/// <param name="subscribedOnly">Whether to list only the folders that user has subscribed to.</param>
		/// <param name="recursive">Whether to drill the query down to child messaging folders.</param>
		/// <returns>A collection of folder instances.</returns>
		public FolderCollection ListFolders(string folder, bool subscribedOnly, bool recursive)
		{
			return ListFoldersCore(folder, subscribedOnly, recursive);
		}

		/// <summary>
		/// Gets a list of the messaging folders specified by the argument.
		/// The operation is not recursive.
		/// </summary>
		/// <param name="folder">The mailbox name.</param>
		/// <param name="subscribedOnly">Whether to list only the folders that user has subscribed to.</param>
		/// <returns>A collection of folder instances.</returns>
		public FolderCollection ListFolders(string folder, bool subscribedOnly)
		{
			return ListFolders(folder, subscribedOnly, false);
		}

		/// <summary>
		/// Gets a list of the messaging folders specified by the argument.
		/// </summary>
		/// <param name="folder">The mailbox name.</param>
		/// <returns>A collection of folder instances.</returns>
		public FolderCollection ListFolders(string folder)
		{
			return ListFolders(folder, false, false);
		}

		/// <summary>
		/// Gets a list of all top-level messaging folders.
		/// </summary>
		/// <returns>A collection of folder instances.</returns>
		public FolderCollection ListFolders()
		{
			return ListFolders("", false, false);
		}

		#endregion ListFolders

		#region Deselect

		/// <summary>
		/// Deselects the current mailbox.
		/// </summary>
		/// <param name="purgeDeleted">Whether to purge the mailbox of messages that have been 
		/// explicitly flagged for deletion.</param>
		public void Deselect(bool purgeDeleted)
		{
			CloseFolderCore(purgeDeleted);
		}

		/// <summary>
		/// Deselects the current mailbox.
		/// </summary>
		public void Deselect()
		{
			Deselect(false);
		}

		#endregion Deselect

		#region Select

		/// <summary>
		/// Selects the specified folder as the current mailbox.
		/// </summary>
		/// <param name="folder">The name of the folder to select.</param>
		/// <param name="readOnly">Whether to set the mailbox in read-only mode.</param>
		public void Select(string folder, bool readOnly)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			SelectFolderCore(folder, readOnly);
		}

		/// <summary>
		/// Selects the specified folder as the current mailbox.
		/// </summary>
		/// <param name="folder">The name of the folder to select.</param>
		public void Select(string folder)
		{
			Select(folder, false);
		}

		#endregion Select

		#region CreateFolder

		/// <summary>
		/// Creates a folder with the specified name.
		/// </summary>
		/// <param name="folder">The name of the folder to create.</param>
		public void CreateFolder(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			SendCommandResponse("CREATE", ImapUtil.EncodeFolderName(folder));
		}

		#endregion CreateFolder

		#region DeleteFolder

		/// <summary>
		/// Deletes the specified folder.
		/// </summary>
		/// <param name="folder">The name of the folder to delete.</param>
		public void DeleteFolder(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			SendCommandResponse("DELETE", ImapUtil.EncodeFolderName(folder));
		}

		#endregion DeleteFolder

		#region RenameFolder

		/// <summary>
		/// Renames the specified folder.
		/// </summary>
		/// <param name="folderName">The current name of the folder.</param>
		/// <param name="newFolderName">The new name of the folder.</param>
		public void RenameFolder(string folderName, string newFolderName)
		{
			if (folderName == null)
				throw new ArgumentNullException("folderName");
			if (folderName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folderName");
			if (newFolderName == null)
				throw new ArgumentNullException("newFolderName");
			if (newFolderName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "newFolderName");
			SendCommandResponse("RENAME", ImapUtil.EncodeFolderName(folderName), ImapUtil.EncodeFolderName(newFolderName));
		}

		#endregion RenameFolder

		#region Subscribe

		/// <summary>
		/// Subscribes to the specified folder.
		/// </summary>
		/// <param name="folder">The name of the folder to subscribe.</param>
		public void Subscribe(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			SendCommandResponse("SUBSCRIBE", ImapUtil.EncodeFolderName(folder));
		}

		#endregion Subscribe

		#region Unsubscribe

		/// <summary>
		/// Unsubscribes from the specified folder.
		/// </summary>
		/// <param name="folder">The name of the folder to unsubscribe.</param>
		public void Unsubscribe(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			SendCommandResponse("UNSUBSCRIBE", ImapUtil.EncodeFolderName(folder));
		}

		#endregion Unsubscribe

		#region GetFolderInfo

		/// <summary>
		/// Gets information about the specified messaging folder.
		/// </summary>
		/// <param name="folder">The name of the folder to get the information about.</param>
		/// <returns>Folder information.</returns>
		public Folder GetFolderInfo(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "folder");
			return GetFolderCore(folder);
		}

		#endregion GetFolderInfo

		#region SetMailboxChekpoint

		/// <summary>
		/// Sets a checkpoint of the currently selected mailbox.
		/// </summary>
		public void SetMailboxCheckpoint()
		{
			PurgeCore();
		}

		#endregion SetMailboxChekpoint

		#endregion Synchronous methods

		#region Async methods
		#region ListMessagesAsync

		/// <summary>
		/// Occurs when an asynchronous ListMessagesAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ListMessagesAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<ImapMessageCollection> ListMessagesCompleted
		{
			add { messageCollectionCompletedHandler += value; }
			remove { messageCollectionCompletedHandler -= value; }
		}

		/// <summary>
		/// Raises the <see cref="ListMessagesCompleted" /> event.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnListMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapMessageCollection> e)
		{
			var h = messageCollectionCompletedHandler;
			if (h != null) h(sender, e);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		///<remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>. 
		/// </remarks>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (parts == (ImapEnvelopeParts)0)
				throw new ArgumentException("No fields specified.", "parts");
			return AsyncHelper.RunAsync<ImapMessageCollection>(this, callback, userState, InvokeAsyncMethod, 7, new object[] { messageSet, parts, parameters });
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters, object userState)
		{
			return ListMessagesAsync(messageSet, parts, parameters, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters)
		{
			return ListMessagesAsync(messageSet, parts, parameters, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, parameters, callback, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, parameters, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, parameters, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, parameters, callback, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, parameters, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parameters">Search parameters by which to filter messages.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters)
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, parameters, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		///<remarks>
		/// For background information, please see 
		/// <font color="blue">.NET Threading and Asynchronous I/O Programming Guide</font>.   
		/// </remarks>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			if (parts == (ImapEnvelopeParts)0)
				throw new ArgumentException("No fields specified.", "parts");
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			return AsyncHelper.RunAsync<ImapMessageCollection>(this, callback, userState, InvokeAsyncMethod, 8, new object[] { messageSet, parts });
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts, object userState)
		{
			return ListMessagesAsync(messageSet, parts, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ImapEnvelopeParts parts)
		{
			return ListMessagesAsync(messageSet, parts, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, callback, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet, object userState)
		{
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="messageSet">A <see cref="ImapMessageSet"/> instance that defines which messages to obtain.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapMessageSet messageSet)
		{
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, callback, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="parts">An <see cref="ImapEnvelopeParts"/> enumeration value that specifies the part of the message 
		/// structure to download.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts)
		{
			return ListMessagesAsync(ImapMessageSet.All, parts, OnListMessagesCompleted, null);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="callback">A lambda, anonymous method, or delegate that will be called when the operation 
		/// completes, so you can gracefully handle any errors the might occur. Parameter cannot be null.</param>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// <paramref name="callback" />.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, callback, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <param name="userState">The user state associated with the operation. This object is passed to the 
		/// completion handler.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync(object userState)
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, OnListMessagesCompleted, userState);
		}

		///<summary>
		/// Gets a list of messages in the currently selected mailbox, asynchronously.
		/// </summary>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<ImapMessageCollection> ListMessagesAsync()
		{
			return ListMessagesAsync(ImapMessageSet.All, ImapEnvelopeParts.Envelope, OnListMessagesCompleted, null);
		}
		#endregion ListMessagesAsync
		#endregion Async methods
	}
}
