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
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// process hard bounce emails on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Pop3,Pop3MessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Pop3,string)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Pop3,string)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Pop3 client, string destinationDirectory)
		{
			return ProcessMessages(client, null, destinationDirectory);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Pop3,Pop3MessageCollection)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Pop3)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Pop3)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Pop3 client)
		{
			return ProcessMessages(client, null, null);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of the message to process.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a directory to download the messages to, you can use the <see cref="ProcessMessages(Pop3,Pop3MessageCollection,string)"/>
		/// method.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Pop3)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Pop3)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList)
		{
			return ProcessMessages(client, messageList, null);
		}
		
		/// <summary>
		/// Process the messages from the specified Pop3 account and download a range of messages.
		/// </summary>
		/// <param name="client">A <see cref="Pop3"/> object representing the Pop3 account to download and process the messages from.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of messages to download.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessages(Pop3,Pop3MessageCollection)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To process messages asynchronously please see the <see cref="ProcessMessagesAsync(Pop3,Pop3MessageCollection)"/> method of this component.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesAsync(Pop3,Pop3MessageCollection)" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory)
		{
			if (client == null)
			{
				throw new ArgumentNullException("client");
			}
			
			return InternalProcessMessages(client, messageList, destinationDirectory, currentAsyncOperation);
		}
		
		/// <summary>
		/// Same flow as the IMAP version, except there is no folder and no purge. Deletions go
		/// through client.Delete as each result comes in.
		/// </summary>
		private BounceResultCollection InternalProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, AsyncOperation asyncOperation)
		{
			cancelling = false;
			cancelled = false;
	
			// messages.Count is the Progress total even when MaxMessages caps the loop.
			Pop3MessageCollection messages = messageList ?? client.ListMessages();
			
			BounceResultCollection results = new BounceResultCollection();
			
			// Fetch email messages from the POP server.
			int i;
			int count = maxMessages < messages.Count ? maxMessages : messages.Count;
			
			for (i = 0; i < count && !cancelling; i++)
			{
				Pop3Message m = messages[i];
				BounceResult r;
				MailMessage mm;
	
				string destinationFile = null;
	
				try
				{
					mm = new MailMessage();
	
					if (destinationDirectory != null)
					{
						// Specify the file name to save the message to it.	
						string destinationFileName = ConstructUid(m.UniqueId) + ".eml";
						
						DownloadingMessageEventArgs downloadingEventArgs = new DownloadingMessageEventArgs(asyncOperation, destinationDirectory, destinationFileName, null, m);
						OnDownloadingMessage(this, downloadingEventArgs);
						destinationFileName = downloadingEventArgs.FileName;
						destinationDirectory = downloadingEventArgs.DestinationDirectory;
						
						destinationFile = Path.Combine(destinationDirectory, destinationFileName);
	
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
	
						
						// No result is recorded when the file already exists; the existing copy is
						// loaded as is.
						if (downloadingEventArgs.Overwrite || !File.Exists(destinationFile))
						{
							Trace(TraceEventType.Verbose, LogSubsystem.None, "Downloading message #{0}, UID:{1}, file:{2}", m.MessageInboxIndex, m.UniqueId, destinationFile);
							client.DownloadMessage(m.MessageInboxIndex, destinationFile);
						}
						
						mm.Load(destinationFile);
					}
					else
					{
						Trace(TraceEventType.Verbose, LogSubsystem.None, "Downloading message #{0}, UID:{1} to a stream", m.MessageInboxIndex, m.UniqueId);
						
						DownloadingMessageEventArgs downloadingEventArgs = new DownloadingMessageEventArgs(asyncOperation, destinationDirectory, null, null, m);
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
					Trace(TraceEventType.Verbose, LogSubsystem.None, "Error while downloading Message #{0}, UID:{1}. Error: {2}", m.MessageInboxIndex, m.UniqueId, exc.Message);
					
					// Checked after tracing, unlike IMAP. An abort ends the loop with no result
					// for this message.
					if (exc.Message == "The operation was aborted.")
					{
						break;
					}
					
					r = new BounceResult();
					r._error = exc;
					r._filePath = destinationFile;
					goto ReportProgress;
				}
				
				r = InternalProcess(destinationFile, mm, m.UniqueId, m.MessageInboxIndex, asyncOperation);
				
			ReportProgress:
				results.AddItem(r);
				if (r.Identified)
				{
					results._bounceCount++;
				}
				
				// Deletion is attempted only while authenticated, so messages after a dropped
				// connection are processed but left on the server.
				if (r.InboxDelete && AllowInboxDelete && client.State == MailClientState.Ready)
				{
					client.Delete(m.MessageInboxIndex);
					r._inboxDeleted = true;
				}
	
				ProgressEventArgs e = new ProgressEventArgs(asyncOperation, i + 1, messages.Count, r);
				OnProgress(this, e);
				if (r.Error != null)
				{
					results._hasErrors = true;
				}
			}
			
			if (cancelling)
			{
				results._cancelIndex = i;
				cancelled = true;
			}
			
			return results;
		}
	}
}
