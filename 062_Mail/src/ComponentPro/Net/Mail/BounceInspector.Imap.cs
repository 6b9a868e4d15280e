using System;
using System.IO;
using System.ComponentModel;
using ComponentPro.Diagnostics;


namespace ComponentPro.Net.Mail
{
	public partial class BounceInspector 
	{
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Imap,string,string)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Imap,string,string)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, string destinationDirectory)
		{
			return ProcessMessages(client, imapFolder, null, destinationDirectory);
		}
	
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Imap,string,string)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Imap,string,string)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder)
		{
			return ProcessMessages(client, imapFolder, null, null);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="messageList">The <see cref="ImapMessageCollection"/> that specifies the range of the message to process.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a a directory to download the messages to, you can use the <see cref="ProcessMessages(Imap,string,ImapMessageCollection,string)"/>
		/// method.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Imap,string,string)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Imap,string,string)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList)
		{
			return ProcessMessages(client, imapFolder, messageList, null);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="messageList">The <see cref="ImapMessageCollection"/> that specifies the range of the message to process.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Imap,string,string)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Imap,string,string)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory)
		{
			if (client == null)
			{
				throw new ArgumentNullException("client");
			}
			
			return InternalProcessMessages(client, imapFolder, messageList, destinationDirectory, currentAsyncOperation);
		}
		
		/// <summary>
		/// Selects the folder, lists or uses the given messages, and processes each one. Mailbox
		/// deletions are purged and the previous folder reselected in finally, as long as the
		/// client is still authenticated.
		/// </summary>
		private BounceResultCollection InternalProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, AsyncOperation asyncOperation)
		{
			bool deleted = false;
			cancelling = false;
			cancelled = false;
			
			
			Folder previousWorkingFolder = client.WorkingFolder; 
			// Selects only when needed, because a redundant Select would be an extra server
			// round-trip.
			if (client.WorkingFolder == null || client.WorkingFolder.Name != imapFolder)
			{
				client.Select(imapFolder);
			}
			
			ImapMessageCollection messages = messageList ?? client.ListMessages(ImapEnvelopeParts.MessageInboxIndex | ImapEnvelopeParts.UniqueId | ImapEnvelopeParts.Size);
			
			BounceResultCollection ba = new BounceResultCollection();
			
			Trace(TraceEventType.Verbose, LogSubsystem.None, "Message list received, {0} messages found", messages.Count);
	
			try
			{
				// Fetch email messages from the IMAP server.
				int i;
				// Min of MaxMessages and the message count. Progress still reports the full count
				// as its total.
				int count = maxMessages < messages.Count ? maxMessages : messages.Count;
				
				for (i = 0; i < count && !cancelling; i++)
				{
					ImapMessage m = messages[i];
					string destinationFile = null;
					MailMessage mm;
					BounceResult b;
					
					try
					{
						mm = new MailMessage();
	
						if (destinationDirectory != null)
						{
							// Specify the file name to save the message to it.	
							string destinationFileName = ConstructUid(m.UniqueId) + ".eml";
							
							DownloadingMessageEventArgs downloadingEventArgs = new DownloadingMessageEventArgs(asyncOperation, destinationDirectory, destinationFileName, m, null);
							OnDownloadingMessage(this, downloadingEventArgs);
							destinationFileName = downloadingEventArgs.FileName;
							// A handler's change to the directory carries over to every later
							// message in the loop.
							destinationDirectory = downloadingEventArgs.DestinationDirectory;
							
							destinationFile = Path.Combine(destinationDirectory, destinationFileName);
	
							// A skipped message adds no result and raises no Progress event.
							if (downloadingEventArgs.Skip)
							{
								Trace(TraceEventType.Verbose, LogSubsystem.None, "Message download skipped #{0}, UID:{1}, file:{2}", m.MessageInboxIndex, m.UniqueId, destinationFile);
								continue;
							}
							
							if (cancelling)
							{
								Trace(TraceEventType.Verbose, LogSubsystem.None, "Message download cancelled #{0}, UID:{1}, file:{2}", m.MessageInboxIndex, m.UniqueId, destinationFile);
								break;
							}
	
							// An existing file is reused unless Overwrite is set, so a stale local
							// copy is what gets processed.
							if (downloadingEventArgs.Overwrite || !File.Exists(destinationFile))
							{
								client.DownloadMessage(m.MessageInboxIndex, destinationFile);
								Trace(TraceEventType.Verbose, LogSubsystem.None, "Message downloaded #{0}, UID:{1}, file:{2} to the local disk", m.MessageInboxIndex, m.UniqueId, destinationFile);
							}
							else
							{
								Trace(TraceEventType.Verbose, LogSubsystem.None, "Overwrite is false or file already exists, #{0}, UID:{1}, file:{2}", m.MessageInboxIndex, m.UniqueId, destinationFile);
							}
							mm.Load(destinationFile);
						}
						else
						{
							Trace(TraceEventType.Verbose, LogSubsystem.None, "Downloading message #{0}, UID:{1} to a stream", m.MessageInboxIndex, m.UniqueId);
							
							DownloadingMessageEventArgs downloadingEventArgs = new DownloadingMessageEventArgs(asyncOperation, null, null, m, null);
							OnDownloadingMessage(this, downloadingEventArgs);
							
							if (downloadingEventArgs.Skip)
							{
								Trace(TraceEventType.Verbose, LogSubsystem.None, "Message download skipped #{0}, UID:{1}", m.MessageInboxIndex, m.UniqueId);
								continue;
							}
							
							using (MemoryStream ms = new MemoryStream())
							{
								client.DownloadMessage(m.MessageInboxIndex, ms);
								ms.Seek(0, SeekOrigin.Begin);
								mm.Load(ms);
							}
						}
					}
					catch (Exception exc)
					{
						// An abort detected by its exception text ends the whole loop without
						// recording a result for this message.
						if (exc.Message == "The operation was aborted.")
						{
							break;
						}
						
						Trace(TraceEventType.Verbose, LogSubsystem.None, "Exception occurred when getting message #{0}, UID:{1}, file:{2}\r\nError: {3}", m.MessageInboxIndex, m.UniqueId, destinationFile, exc.Message);
						
						b = new BounceResult();
						b._error = exc;
						b._filePath = destinationFile;
						
						goto ReportProgress;
					}
					b = InternalProcess(destinationFile, mm, m.UniqueId, m.MessageInboxIndex, asyncOperation);
					
				ReportProgress:
					ba.AddItem(b);
					if (b.Identified)
					{
						ba._bounceCount++;
					}
					// Deletion needs both the result's InboxDelete and AllowInboxDelete. Messages
					// are only flagged here; removal happens at Purge.
					if (b.InboxDelete && AllowInboxDelete)
					{
						client.DeleteMessage(m.MessageInboxIndex);
						deleted = true;
						b._inboxDeleted = true;
						
						Trace(TraceEventType.Verbose, LogSubsystem.None, "Message on the server has been deleted #{0}, UID:{1}", m.MessageInboxIndex, m.UniqueId);
					}
	
					ProgressEventArgs e = new ProgressEventArgs(asyncOperation, i + 1, messages.Count, b);
					OnProgress(this, e);
					if (b.Error != null)
					{
						ba._hasErrors = true;
					}
				}
				
				if (cancelling)
				{
					ba._cancelIndex = i;
					cancelled = true;
				}
				
				return ba;
			}
			finally
			{
				// Skipped if the connection was lost, because Purge and Select need an
				// authenticated session.
				if (client.State == MailClientState.Ready)
				{
					if (AllowInboxDelete)
					{
						if (deleted)
						{
							// Commit deleted messages
							client.Purge();
						}
					}
	
					if (previousWorkingFolder != null)
					{
						client.Select(previousWorkingFolder.Name);
					}
				}
			}
		}
	}
}
