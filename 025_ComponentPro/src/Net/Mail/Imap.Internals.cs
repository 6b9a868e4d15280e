namespace ComponentPro.Net.Mail {
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Net.Mail.Headers;
using ComponentPro.Security;


	public partial class Imap : System.ComponentModel.Component, INetClient, ComponentPro.IAsyncProvider, ComponentPro.Diagnostics.ITraceSource {
		/// <summary>
		/// Store message in the specified destination folder.
		/// </summary>
		/// <param name="folder">Destination folder's full name.</param>
		/// <param name="input">Stream that contains valid RFC 822 or RFC 2822 formatted message
		/// text that will be stored on the server.</param>
		/// <param name="flags">System flags to store with the message.</param>
		/// <param name="keywords">Keywords to store with the message.</param>
		/// <returns>Unique ID of the message that was appended to the destination folder
		/// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
		/// <remarks>
		/// <para>
		/// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
		/// <b>UploadMessage</b> method can only be executed when the component is connected to the mail server and
		/// the client has been authenticated with it.</para>
		/// 
		/// <para>The MIME tree of the provided message text is not parsed.</para>
		/// </remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][1]/*"/>
        public string UploadMessage(string folder, Stream input, ImapMessageFlags flags, params string[] keywords)
        {

            if ((object)(folder) == null) {
                throw new ArgumentNullException("folder");
            }
            if ((folder.Length == 0)) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
            if ((object)(input) == null) {
                throw new ArgumentNullException("input");
            }
			return StoreMessageSync(folder, input, flags, keywords);
			
			

        }

		/// <summary>
		/// Store message to the specified destination folder.
		/// </summary>
		/// <param name="folder">Destination folder's full name.</param>
		/// <param name="path">Path to file that contains valid RFC 822 or RFC 2822 formatted
		/// message text that will be stored on the server.</param>
		/// <param name="flags">System flags to store with the message.</param>
		/// <param name="keywords">Keywords to store with the message.</param>
		/// <returns>Unique ID of the message that was appended to the destination folder
		/// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
		/// <remarks>
		/// <para>
		/// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
		/// <b>UploadMessage</b> method can only be executed when the component is connected to the mail server and
		/// the client has been authenticated with it.</para>
		/// 
		/// <para>The MIME tree of the provided message text is not parsed.</para>
		/// </remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][2]/*"/>
        public string UploadMessage(string folder, string path, ImapMessageFlags flags, params string[] keywords)
        {

            if ((object)(folder) == null) {
                throw new ArgumentNullException("folder");
            }
            if ((folder.Length == 0)) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
            if ((object)(path) == null) {
                throw new ArgumentNullException("path");
            }
			return StoreMessageSync(folder, path, flags, keywords);
			
			

        }

		/// <summary>
		/// Store message to the specified destination folder.
		/// </summary>
		/// <param name="folder">Destination folder's full name.</param>
		/// <param name="from">Author's email, can also specify author's name.</param>
		/// <param name="to">Recipient's email, can also specify recipient's name.</param>
		/// <param name="subject">Message subject or <b>null</b> if message has no subject.</param>
		/// <param name="body">Message body or <b>null</b> if message has no body.</param>
		/// <returns>Unique ID of the message that was appended to the destination folder
		/// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
		/// <remarks>
		/// <para>The values of <paramref name="from"/>, <paramref name="to"/>, and <paramref name="subject"/> can be
		/// <b>null</b> or empty strings in which case the corresponding mime headers will <strong>not</strong>
		/// be assigned value.</para>
		///      
     /// <para>
     /// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
     /// <b>UploadMessage</b> method can only be executed when the component is connected to the mail server and
     /// the client has been authenticated with it.</para>
		/// </remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][3]/*"/>	
        public string UploadMessage(string folder, string from, string to, string subject, string body)
        {
			return UploadMessage(folder, from, to, subject, body, ImapMessageFlags.None, null);

        }

		/// <summary>
		/// Store message in the specified destination folder.
		/// </summary>
		/// <param name="folder">Destination folder's full name.</param>
		/// <param name="from">Author's email, can also specify author's name.</param>
		/// <param name="to">Recipient's email, can also specify recipient's name.</param>
		/// <param name="subject">Message subject or <b>null</b> if message has no subject.</param>
		/// <param name="body">Message body or <b>null</b> if message has no body.</param>
		/// <param name="flags">System flags to store with the message.</param>
		/// <returns>Unique ID of the message that was appended to the destination folder
		/// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
		/// <remarks><para>The values of <paramref name="from"/>, <paramref name="to"/>, and <paramref name="subject"/> can be
		/// <b>null</b> or empty strings in which case the corresponding mime headers will <strong>not</strong>
		/// be assigned value.</para>
		///      
     /// <para>
     /// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
     /// <b>UploadMessage</b> method can only be executed when the component is connected to the mail server and
     /// the client has been authenticated with it.</para></remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][4]/*"/>
        public string UploadMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
        {
            return UploadMessage(folder, from, to, subject, body, flags, null);

        }

		/// <overloads>
		/// <summary>
		/// Store message in the specified destination folder.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Store message in the specified destination folder.
		/// </summary>
		/// <param name="folder">Destination folder's full name.</param>
		/// <param name="from">Author's email, can also specify author's name.</param>
		/// <param name="to">Recipient's email, can also specify recipient's name.</param>
		/// <param name="subject">Message subject or <b>null</b> if message has no subject.</param>
		/// <param name="body">Message body or <b>null</b> if message has no body.</param>
		/// <param name="flags">System flags to store with the message.</param>
		/// <param name="keywords">Keywords to store with the message.</param>
		/// <returns>Unique ID of the message that was appended to the destination folder
		/// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
		/// <remarks><para>The values of <paramref name="from"/>, <paramref name="to"/>, and <paramref name="subject"/> can be
		/// <b>null</b> or empty strings in which case the corresponding mime headers will <strong>not</strong>
		/// be assigned value.</para>
		///      
     /// <para>
     /// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
     /// <b>UploadMessage</b> method can only be executed when the component is connected to the mail server and
     /// the client has been authenticated with it.</para></remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][5]/*"/>		

       public string UploadMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, params string[] keywords)
       {

            if ((object)(folder) == null) {
                throw new ArgumentNullException("folder");
            }
            if ((folder.Length == 0)) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
			return StoreMessageSync(folder, from, to, subject, body, flags, keywords);

        }
		
		
		private string StoreMessageInternal(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords) {
			if ((object)(message) == null) {
				throw new ArgumentNullException("message");
			}
			if ((message.Date == null)) {
				message.Date = new MailDateTime(System.DateTime.Now);
			}
			if ((message.MessageIdentifier == null)) {
				message.MessageIdentifier = new MessageIdentifier();
			}
			QueueStream qs = new QueueStream();
			message.Save(qs);
			return StoreMessageInternal(folder, qs, flags, message.Date, keywords);
			
		}
		
		private string StoreMessageInternal(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords) {
			if ((object)(folder) == null) {
				throw new ArgumentNullException("folder");
			}
			if ((folder.Length == 0)) {
				throw new ArgumentException("Parameter cannot be empty.", "folder");
			}
			if ((object)(input) == null) {
				throw new ArgumentNullException("input");
			}
			ImapTools.CheckKeywords(keywords);

			String dt = ImapTools.ToImapDateTime(internalDate);
			StringBuilder sflags = ImapTools.ToStringBuilder(flags, keywords);
			ImapResponse response = Execute("APPEND", ImapTools.ConvertToModUTF7(folder), sflags, dt, input);
			if (((_supportedExtensions & _enabledExtensions & ImapFeatures.UidPlus) == ImapFeatures.None)) {
				return null;
			}
			ImapResponseLine rl = response.FindFirstLine("OK", "APPENDUID");
			if ((rl == null) || (rl.Parameters == null)) {
				throw new ImapException(string.Format("Missing expected '{0}' response.", "APPENDUID"), MailClientExceptionStatus.InvalidResponse);
			}
			ImapNode folderElements = ImapNode.Parse(rl.Parameters, response, _encoding);
			if (folderElements.Count < 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			uint f = ImapTools.ToUInt32(folderElements.GetStringNode(0), uint.MaxValue);
			uint m = ImapTools.ToUInt32(folderElements.GetStringNode(1), uint.MaxValue);
			if (((f == uint.MaxValue) || (m == uint.MaxValue))) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return ImapMessageIdCollection.BuildUniqueId(f, m);
		}
		
		private string StoreMessageSync(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					return StoreMessageInternal(folder, ((MimeMessage)(message.Clone())), flags, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
		private string StoreMessageSync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					return StoreMessageInternal(folder, message.ToMimeMessage(), flags, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
		private string StoreMessageSync(string folder, Stream input, ImapMessageFlags flags, string[] keywords) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					MimeMessage mm = new MimeMessage();
					mm.Options = MimeOptions.DoNotParseMimeTree;
					mm.Load(input);
					return StoreMessageInternal(folder, mm, flags, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
		private string StoreMessageSync(string folder, string path, ImapMessageFlags flags, string[] keywords) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					MimeMessage mm = new MimeMessage();
					mm.Options = MimeOptions.DoNotParseMimeTree;
					mm.Load(path);
					return StoreMessageInternal(folder, mm, flags, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
		private string StoreMessageSync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords) {
			MimeMessage msg = new MimeMessage();
			if (((from != null) && (from.Length > 0))) {
				msg.Headers.Add("From", from);
			}
			if (((to != null) && (to.Length > 0))) {
				msg.Headers.Add("To", to);
			}
			msg.Date = new MailDateTime(System.DateTime.Now);
			msg.MessageIdentifier = new MessageIdentifier();
			if (((subject != null) && (subject.Length > 0))) {
				msg.Subject = subject;
			}
			if ((body == null)) {
				body = "";
			}
			msg.SetContent(body);
			Lock();
			try {
				try {
					CheckAuthenticated();
					return StoreMessageInternal(folder, msg, flags, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
        /// <summary>
        /// Store message in the specified destination folder.
        /// </summary>
        /// <param name="folder">Destination folder's full name.</param>
        /// <param name="input">Stream that contains valid RFC 822 or RFC 2822 formatted message
        /// text that will be stored on the server.</param>
        /// <param name="flags">System flags to store with the message.</param>
        /// <param name="internalDate">The desired time stamp to be assigned to the message when it
        /// arrives in the mailbox.</param>
        /// <returns>Unique ID of the message that was appended to the destination folder
        /// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
        /// <remarks><para>This method does not perform any mime processing on the provided message text; the
        /// stream is sent to the server as it is.</para>
        /// 
        /// <para>
        /// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
        /// <b>UploadRawMessage</b> method can only be executed when the component is connected to the mail server and
        /// the client has been authenticated with it.</para></remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][6]/*"/>	
        public string UploadRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
        {
            return UploadRawMessage(folder, input, flags, internalDate, null);

        }

        /// <summary>
        /// Store message in the specified destination folder.
        /// </summary>
        /// <param name="folder">Destination folder's name.</param>
        /// <param name="input">Stream that contains valid RFC 822 or RFC 2822 formatted message
        /// text that will be stored on the server.</param>
        /// <param name="flags">System flags to store with the message.</param>
        /// <param name="internalDate">The desired time stamp to be assigned to the message when it
        /// arrives in the destination folder.</param>
        /// <param name="keywords">Keywords to store with the message.</param>
        /// <returns>Unique ID of the message that was appended to the destination folder
        /// if server supports UIDPLUS extension; <b>null</b> otherwise.</returns>
        /// <remarks><para>This method does not perform any mime processing on the provided message text; the
        /// stream is sent to the server as it is.</para>
        /// 
        /// <para>
        /// <img src="Local_RequireAuthenticated.png" style="border-width:1pt;border-style:inset;"/>
        /// <b>UploadRawMessage</b> method can only be executed when the component is connected to the mail server and
        /// the client has been authenticated with it.</para></remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UploadMessage][7]/*"/>
        public string UploadRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, params string[] keywords)
        {

            if ((object)(folder) == null) {
                throw new ArgumentNullException("folder");
            }
            if ((folder.Length == 0)) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
            if ((object)(input) == null) {
                throw new ArgumentNullException("input");
            }
            if ((internalDate == null)) {
                throw new ArgumentNullException("internalDate");
            }
            long size = input.Length;
            if ((size > int.MaxValue)) {
                throw new System.InvalidOperationException("Stream is too long.");
            }
			return StoreRawMessageSync(folder, input, flags, internalDate, keywords);
			
			

        }

		private string StoreRawMessageSync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					return StoreMessageInternal(folder, input, flags, internalDate, keywords);
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}

		// ---------*** I M A P   F O L D E R   M A N I P U L A T I O N   F U N C T I O N S ***---------
		
		/// <summary>
		/// Add the folder with the specified full name to the set of subscribed folders on the server.
		/// </summary>
		/// <param name="folder">Full name of the folder to add to the list of subscribed folders.</param>
		/// <remarks><para>The <b>Subscribe</b> method adds the specified folder to the list of
		/// subscribed folders.</para></remarks>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[Subscribe][1]/*"/>        
        public void Subscribe(string folder)
        {
            if ((object)(folder) == null) {
                throw new ArgumentNullException("folder");
            }
            if ((folder.Length == 0)) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
            ExecuteLockedSync("SUBSCRIBE", ImapTools.ConvertToModUTF7(folder));

        }
		
		/// <summary>
		/// Clears the \Deleted flag of all messages in the currently selected folder.
		/// </summary>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UndeleteMessage][1]/*"/>        
        public void UndeleteMessage()
        {
			SetMessageFlagsSync(ImapMessageIdCollection.InternalAll, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }
		
		/// <summary>
		/// Clears the \Deleted flag of the messages in the currently selected folder that match
		/// <paramref name="messageSet"/> set.
		/// </summary>
		/// <param name="messageSet">Collection containing message identifiers or sequence numbers
		/// of messages to clear the <b>\Deleted</b> flag from.</param>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UndeleteMessage][2]/*"/>        
        public void UndeleteMessage(ImapMessageIdCollection messageSet)
        {

            if ((messageSet == null)) {
                throw new ArgumentNullException("messageSet");
            }
			SetMessageFlagsSync(messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }
		
		/// <summary>
		/// Clears the \Deleted flag of the message that matches the specified sequence number
		/// in the selected folder.
		/// </summary>
		/// <param name="messageInboxIndex">Sequence number of the message to clear the <b>\Deleted</b> flag from.</param>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UndeleteMessage][3]/*"/>        
        public void UndeleteMessage(int messageInboxIndex)
        {
			SetMessageFlagsSync(ImapMessageIdCollection.Build(messageInboxIndex), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }
		
		/// <summary>
		/// Clears the \Deleted flag of the message with the specified unique ID in the selected folder.
		/// </summary>
		/// <param name="uniqueId">Unique ID of the message to clear the <b>\Deleted</b> flag from.</param>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[UndeleteMessage][4]/*"/>	
        public void UndeleteMessage(string uniqueId)
        {
			SetMessageFlagsSync(ImapMessageIdCollection.Build(uniqueId), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
        }
		
		private void Unlock() {
			ReportNotifications();
			lock (_sync) {
				if ((_async == null)) {
					if ((!(_locked) && (_state != ImapState.Closed))) {
						Log(ComponentPro.Diagnostics.TraceEventType.Error, LogCategory.Info, "Imap object is not locked.");
						throw new System.InvalidOperationException("Imap object is not locked.");
					}
					_locked = false;
					_aborting = false;
				}
				
			}
			
		}
		
		/// <summary>
		/// Exit the currently selected folder.
		/// </summary>
		/// <remarks>
     /// <para>
     /// <img src="Local_RequireSelected.png" style="border-width:1pt;border-style:inset;"/>
     /// <b>Deselect</b> method can only be executed when the component is connected to the mail server and
     /// the client has been authenticated with it, and a folder is selected.</para></remarks>
		public void Deselect() {
			Deselect(false);
		}
		
		/// <summary>
		/// Exit the currently select folder and optionally purge all mesages marked for deletion.	
		/// </summary>
		/// <param name="purgeDeleted">Specify <b>true</b> to close the folder on the server, which
		/// permanently removes messages marked for deletion, <b>false</b> otherwise.</param>
		/// <remarks>
		/// <para><img src="Local_RequireSelected.png" style="border-width:1pt;border-style:inset;"/>
		/// <b>Deselect</b> method can only be executed when the component is connected to the mail server and
		/// the client has been authenticated with it, and a folder is selected.</para>
		/// </remarks>
		public void Deselect(bool purgeDeleted) {
			UnselectFolderSync(purgeDeleted);
		}
		
		private void UnselectFolderSync(bool purgeDeleted) {
			Lock();
			try {
				try {
					CheckAuthenticated();
					if ((_selectedFolder == null)) {
						throw new System.InvalidOperationException("No folder is selected.");
					}
					if (purgeDeleted) {
						Execute("CLOSE");
					}
					
					_selectedFolder = null;
				}
				catch (System.Exception ex) {
					ProcessException(ex);
					throw;
				}
				
			}
			finally {
				Unlock();
			}
			
		}
		
		/// <summary>
		/// Remove the folder with the specified full name from the set of subscribed folders on the server.
		/// </summary>
		/// <param name="folder">Full name of the folder to remove from the list of subscribed folders.</param>
		/// <remarks>
		/// <para>The <b>Unsubscribe</b> method removes the specified folder from the list of
		/// subscribed folders.</para></remarks>
		public void Unsubscribe(string folder) {
			if ((folder == null)) {
				throw new System.ArgumentNullException("folder");
			}
			if ((folder.Length == 0)) {
				throw new System.ArgumentException("Parameter cannot be empty.", "folder");
			}
			ExecuteLockedSync("UNSUBSCRIBE", ImapTools.ConvertToModUTF7(folder));
		}
		
        private bool Upgrade(SslConfigBase parameters, bool required) {
			parameters = CopyParameters(parameters);
			try {
				_socket.Upgrade(parameters);
			}
			catch (TlsException ex) {
				if ((required || (ex.Status != NetworkExceptionStatus.HandshakeFailure))) {
					// look for server's response, if present
					string s = ex.Data["TlsData"] as string;
					if (s != null) {
						if (s.StartsWith("* BY", System.StringComparison.Ordinal)) {
							throw new ImapException("Server refused the connection when " + "SSL negotiation was just about to start.", ex, MailClientExceptionStatus.InvalidResponse);
						}
						else if (s.StartsWith("* ", System.StringComparison.Ordinal)) {
							throw new ImapException("Unable to connect to an ordinary IMAP or" + " explicitly secured IMAP/SSL server using implicit IMAP/SSL." + " Try using explicit security mode instead.", ex, MailClientExceptionStatus.InvalidResponse);
						}
					}
					throw new TlsException(ex.Message, ex);
				}
				return false;
			}
			_secured = true;

			return true;
		}
		
		private void UploadData(MailMessage message, Stream stream, int length, bool reportProgress) {
			if (reportProgress) {
				SetTransferState(message, stream, ImapTransferState.Uploading, length);
			}
			try {
				int sum = 0;
				byte[] buffer = new byte[4096];
				while ((sum < length)) {
					ResetTimeout();
					int read = stream.Read(buffer, 0, System.Math.Min(4096, (length - sum)));
					if ((read == 0)) {
						throw new System.InvalidOperationException("Not enough data in a stream.");
					}
					_socket.SendData(buffer, 0, read);
					sum = (sum + read);
					if (reportProgress) {
						RaiseTransferProgress(message, stream, sum, read, length);
					}
					
				}
				
			}
			finally {
				if (reportProgress) {
					SetTransferState(message, stream, ImapTransferState.None, 0);
				}
				
			}
			ReportCommandSent(length);
		}
		
		private string WriteCommand(MailMessage message, string command, params object[] parameters) {
			return WriteCommandExt(message, command, null, parameters);
		}
		
		private string WriteCommandExt(MailMessage message, string command, string reportLine, params object[] parameters) {
			ImapState state = _state;
			if ((state == ImapState.Ready)) {
				// first, see if there are any leftover events that we need to report
				ImapResponse resp = ReadImapResponse(null, ImapResponseKind.Available, null, false);
				if ((resp != null)) {
					ProcessResponse(null, resp);
				}
				
				// now, build up the command in memory
				StringBuilder sb = new StringBuilder();
				string tag = GetNextCommandId();
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", tag, command);
				bool literal = false;
				int i = 0;
				for (; (i < parameters.Length); i++) {
					if ((literal == false)) {
						sb.Append(' ');
					}
					 else {
						literal = false;
					}
					
					object p = parameters[i];
					// check special values
					ImapSpecialString s = (p as ImapSpecialString);
					if ((s != null)) {
						if ((s == ImapSpecialString.LeftBracket)) {
							sb.Append('(');
							// we do not need the space, so we do not append it but remember
							literal = true;
							continue;
						}
						
						if ((s == ImapSpecialString.RightBracket)) {
							sb.Remove((sb.Length - 1), 1);
							sb.Append(')');
							continue;
						}
						
					}
					
					string text = (p as string);
					Stream ds = null;
					bool chargen = false;
					if ((text != null)) {
						if ((text.Length > 1024)) {
							ds = new MemoryStream(_encoding.GetBytes(text), false);
							text = null;
						}
						 else {
							string q = ImapTools.QuoteIfNeeded(text);
							if ((q == null)) {
								ds = new MemoryStream(_encoding.GetBytes(text), false);
								text = null;
							}
							 else {
								text = q;
							}
							
						}
						
					}
					 else {
						chargen = true;
						ds = (p as Stream);
						if ((ds == null)) {
							byte[] bytes = (p as byte[]);
							if ((bytes != null)) {
								ds = new MemoryStream(bytes, false);
							}
							
						}
						
						if ((ds == null)) {
							text = p.ToString();
							if ((text.Length == 0)) {
								text = "\"\"";
							}
							
						}
						
					}
					
					if ((ds == null)) {
						sb.Append(text);
						continue;
					}
					
					long len = ds.Length;
					if ((len > int.MaxValue)) {
						throw new ImapException("Stream is too long.", MailClientExceptionStatus.OperationFailed);
					}
					
					sb.Append('{');
					sb.Append(len);
					if (((_supportedExtensions & _enabledExtensions & ImapFeatures.LiteralPlus) == ImapFeatures.None)) {
						sb.Append("}");
						WriteLine(sb.ToString(), null);
						sb.Length = 0;
						resp = ReadImapResponse(command, ImapResponseKind.Continuation, tag, false);
						ProcessResponse(command, resp);
						SetState(ImapState.Sending);
					}
					 else {
						sb.Append("+}");
						WriteLine(sb.ToString(), null);
						sb.Length = 0;
					}
					
					reportLine = null;
					UploadData(message, ds, ((int)(len)), chargen);
				}
				
				WriteLine(sb.ToString(), reportLine);
				return tag;
			}
			 else if ((state == ImapState.Disposed)) {
				throw new System.ObjectDisposedException("Imap");
			}
			
			throw new System.InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
		}
		
		private void WriteLine(string line) {
			WriteLine(line, null);
		}
		
		private void WriteLine(string line, string reportLine) {
			try {
				SetState(ImapState.Sending);
				ResetTimeout();
				byte[] buffer = _encoding.GetBytes((line + ("\r\n")));
				_socket.SendData(buffer, 0, buffer.Length);
				if ((reportLine != null)) {
					if ((reportLine.Length > 0)) {
						ReportCommandSent(reportLine);
					}
					
				}
				 else {
					ReportCommandSent(line);
				}
				
				SetState(ImapState.Reading);
			}
			catch (ImapException ex) {
				if ((ex.Status == MailClientExceptionStatus.ConnectionClosed)) {
					Shutdown();
				}
				
				throw;
			}
			catch (SocketException ex) {
				Shutdown();
				throw new ImapException(ex.Message, ex, MailClientExceptionStatus.SocketError);
			}
			
		}
		
		/// <event cref="CommandResponseEventArgs">
		/// <para>Occurs when a command is sent to or response is received from the server.</para>
		/// </event>
		public event System.EventHandler<CommandResponseEventArgs> CommandResponse {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ax += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ax -= value;
			}
		}
		
		/// <event cref="CommandResponse"/>
		protected virtual void OnCommandResponse(CommandResponseEventArgs e) {
			ComponentPro.AsyncMethod.Post<CommandResponseEventArgs>(ax, this, e);
			

		}
		
		/// <event>
		/// <para>Occurs during folder listing operation as folders are being added to the list.</para>
		/// </event>
		public event System.EventHandler<ImapListProcessingEventArgs> ListProcessing {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ay += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ay -= value;
			}
		}
		
		/// <event cref="ListProcessing"/>
		protected virtual void OnListProcessing(ImapListProcessingEventArgs e) {
			ComponentPro.AsyncMethod.Post<ImapListProcessingEventArgs>(ay, this, e);
			

		}
		
		/// <event>
		/// <para>Provides tracking events that coincide with the change of state of the component.</para>
		/// </event>
		public event System.EventHandler<ImapStateChangedEventArgs> StateChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				az += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				az -= value;
			}
		}
		
		/// <event cref="StateChanged"/>
		protected virtual void OnStateChanged(ImapStateChangedEventArgs e) {
			ComponentPro.AsyncMethod.Post<ImapStateChangedEventArgs>(az, this, e);
			

		}
		
		/// <event>
		/// <para>Occurs during data transfer operations to provide progress on data upload.</para>
		/// </event>
		public event System.EventHandler<ImapProgressEventArgs> Progress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ba += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ba -= value;
			}
		}
		
		/// <event cref="Progress"/>
		protected virtual void OnProgress(ImapProgressEventArgs e) {
			ComponentPro.AsyncMethod.Post<ImapProgressEventArgs>(ba, this, e);
			

		}
		
		/// <event>
		/// <para>Occurs when queued update notifications received from the server are reported.</para>
		/// </event>
		public event System.EventHandler<ImapUpdateEventArgs> Update {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				bb += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				bb -= value;
			}
		}
		
		/// <event cref="Update"/>
		protected virtual void OnUpdate(ImapUpdateEventArgs e) {
			ComponentPro.AsyncMethod.Post<ImapUpdateEventArgs>(bb, this, e);
			

		}
		
        /// <event cref="CertificateReceivedEventArgs">
        /// <para>Occurs during the SSL negotiation phase after the component was presented with the server's certificate.
        /// When no handler is attached, a certificate that fails verification is rejected.</para>
        /// </event>
		public event System.EventHandler<CertificateReceivedEventArgs> CertificateReceived {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				bc += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				bc -= value;
			}
		}

        /// <event cref="CertificateReceived"/>		
        protected virtual void OnCertificateReceived(object sender, CertificateReceivedEventArgs e) {
			System.EventHandler<CertificateReceivedEventArgs> h = bc;
			if ((h != null)) {
				ComponentPro.AsyncMethod.Post<CertificateReceivedEventArgs>(((System.EventHandler<CertificateReceivedEventArgs>)h), ((IAsyncProvider)(sender)), e);
			}
			

		}
		
        /// <event cref="CertificateRequiredEventArgs">
        /// <para>Occurs during the SSL negotiation phase when the server asks for a client certificate.</para>
        /// </event>
		public event System.EventHandler<CertificateRequiredEventArgs> CertificateRequired {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				bd += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				bd -= value;
			}
		}
		
		/// <event cref="CertificateRequired"/>
		protected virtual void OnCertificateRequired(object sender, CertificateRequiredEventArgs e) {
			ComponentPro.AsyncMethod.Post<CertificateRequiredEventArgs>(bd, ((IAsyncProvider)(sender)), e);
			

		}
		
		private void RaiseTransferProgress(MailMessage message, Stream stream, int bytesTransferred, int bytesSinceLastEvent, int bytesTotal) {
			OnProgress(new ImapProgressEventArgs(_asyncOperation, _transferState, bytesTransferred, bytesSinceLastEvent, bytesTotal, message, stream));
		}
		
		private void ReportResponseRead(string line) {
			Log(ComponentPro.Diagnostics.TraceEventType.Information, LogCategory.Response, line);
			OnCommandResponse(new CommandResponseEventArgs(null, line, _asyncOperation));
		}
		
		private void ReportResponseRead(int length) {
			string line = ImapTools.FormatBinaryData(length);
			Log(ComponentPro.Diagnostics.TraceEventType.Information, LogCategory.Response, line);
			OnCommandResponse(new CommandResponseEventArgs(null, line, _asyncOperation));
		}
		
		private void ReportCommandSent(string command) {
			Log(ComponentPro.Diagnostics.TraceEventType.Information, LogCategory.Command, command);
			OnCommandResponse(new CommandResponseEventArgs(command, null, _asyncOperation));
		}
		
		private void ReportCommandSent(int length) {
			string line = ImapTools.FormatBinaryData(length);
			Log(ComponentPro.Diagnostics.TraceEventType.Information, LogCategory.Command, line);
			OnCommandResponse(new CommandResponseEventArgs(line, null, _asyncOperation));
		}
		
		private void RaiseStateChanged(ImapState oldState, ImapState newState) {
			Log(ComponentPro.Diagnostics.TraceEventType.Transfer, LogCategory.Info, "State changed from '{0}' to '{1}'.", oldState, newState);
			OnStateChanged(new ImapStateChangedEventArgs(_asyncOperation, oldState, newState));
		}
		
		private void ReportNotifications() {
			try {
				if ((bb != null)) {
					while ((_notifications.Count > 0)) {
						ImapUpdateEventArgs e = ((ImapUpdateEventArgs)(_notifications.Dequeue()));
						OnUpdate(e);
					}
					
				}
				
			}
			finally {
				_notifications.Clear();
			}
			
		}
		
        internal void Log(ComponentPro.Diagnostics.TraceEventType level, LogCategory area, string message) {
			if (TraceListenerManager != null) {
				TraceListenerManager.WriteLine((_logSource ?? this), level, area.ToString(), message);
			}
		}
		
        internal void Log(ComponentPro.Diagnostics.TraceEventType level, LogCategory area, string message, byte[] buffer, int offset, int count) {
			if (TraceListenerManager != null) {
				TraceListenerManager.WriteLine((_logSource ?? this), level, area.ToString(), message, buffer, offset, count);
			}
		}
		
        internal void Log(ComponentPro.Diagnostics.TraceEventType level, LogCategory area, string format, params object[] args) {
			if (TraceListenerManager != null) {
				TraceListenerManager.WriteLine((_logSource ?? this), level, area.ToString(), format, args);
			}
		}

        private void ValidateConnectionParameters(ref string serverName, ref int serverPort, SslSecurityMode sslMode) {
			if ((serverName == null)) {
				throw new ArgumentNullException("serverName");
			}
			serverName = serverName.Trim();
			if ((serverName.Length == 0)) {
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if ((serverPort == 0)) {
				if ((sslMode != SslSecurityMode.Implicit)) {
					serverPort = Imap.DefaultPort;
				}
				else {
					serverPort = Imap.DefaultImplicitSslPort;
				}
				
			}
			
			if ((!(ProxySocket.IsValidHost(serverName)))) {
				throw new ArgumentException(("Hostname is invalid."), "serverName");
			}
			
			if (((serverPort < 1) || (serverPort > 65535))) {
				throw new ArgumentOutOfRangeException("serverPort", "Port is out of range of valid values.");
			}
			
		}
		
		// ---------*** I M A P   E X T E N S I O N S   ***---------
		
		/// <summary>
		/// Copy specified message from the currently selected folder to the destination folder,
		/// mark it deleted in its source folder, then close the selected folder, permanently
		/// removing messages marked for deletion.
		/// </summary>
		/// <param name="sequenceNumber">Sequence number of the message.</param>
		/// <param name="destinationFolder">Destination folder's full name.</param>
		public void MoveMessage(int sequenceNumber, string destinationFolder) {
			CopyMessage(sequenceNumber, destinationFolder);
			DeleteMessage(sequenceNumber);
			Deselect(true);
		}
		
		/// <summary>
		/// Copy specified message from the currently selected folder to the destination folder,
		/// mark it deleted in its source folder, then close the selected folder, permanently
		/// removing messages marked for deletion.
		/// </summary>
		/// <param name="uniqueId">Message's unique ID.</param>
		/// <param name="destinationFolder">Destination folder's full name.</param>
		public void MoveMessage(string uniqueId, string destinationFolder) {
			CopyMessage(uniqueId, destinationFolder);
			DeleteMessage(uniqueId);
			Deselect(true);
		}

		/// <summary>
		/// Copy specified message set from the currently selected folder to the destination folder,
		/// mark the messages deleted in their source folder, then close the selected folder, permanently
		/// removing messages marked for deletion.
		/// </summary>
		/// <param name="messageSet">Message set that contains message unique IDs or sequence numbers, or
		/// <b>ImapMessageIdCollection.AllMessages</b> field.</param>
		/// <param name="destinationFolder">Destination folder's full name.</param>
		public void MoveMessage(ImapMessageIdCollection messageSet, string destinationFolder) {
			CopyMessage(messageSet, destinationFolder);
			DeleteMessage(messageSet);
			Deselect(true);
		}
		
		/// <event>
		/// <para>Occurs after an asynchronous purge operation completes
		/// successfully or fails due to an error or was aborted for any reason.</para>
		/// </event>
		public event ComponentPro.AsyncCompletedEventHandler PurgeCompleted {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				be += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				be -= value;
			}
		}
		
		/// <event cref="PurgeCompleted"/>
		protected virtual void OnPurgeCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler h = be;
			if ((h != null)) {
				h(sender, e);
			}
			

		}
		
		/// <summary>
		/// Permanently remove messages from the server that were previously marked for deletion.
		/// </summary>
		/// <param name="messageSet">Collection of message unique identifiers to purge from the server, or
		/// <b>ImapMessageIdCollection.AllMessages</b>.</param>
		/// <param name="userState">User-defined object to identify the asynchronous operation.</param>
		/// <param name="callback">Asynchronous callback method or <b>null</b> to defer processing
		/// callback processing to events.</param>
		/// <returns>Reference to the method result that can be used to track progress and
        /// the result of the asynchronous operation.</returns>
        /// <remarks><para>Message sets other than all messages must be based on unique IDs and
        /// can only be used when the server supports the UIDPLUS extension and the client enables it.</para></remarks>
		public ExtendedAsyncResult PurgeAsync(ImapMessageIdCollection messageSet, ComponentPro.AsyncCompletedEventHandler callback, object userState) {
			if ((messageSet != null) && (!(messageSet.IsAll))) {
				if (!(messageSet.IsUniqueIdSet)) {
					throw new System.ArgumentException("Purge method only accepts message sets based " + "on unique IDs.", "messageSet");
				}
				if (((_supportedExtensions & _enabledExtensions & ImapFeatures.UidPlus) == ImapFeatures.None)) {
					throw new System.InvalidOperationException("Purge method can only accept message sets " + "on servers that support the UIDPLUS extension.");
				}
			}
			return AsyncMethod.StartAsync(this, callback, userState, RunSync, 5, messageSet);
		}

		/// <summary>
		/// Permanently remove messages from the server that were previously marked for deletion.
		/// </summary>
		/// <param name="messageSet">Collection of message unique identifiers to purge from the server, or
		/// <b>ImapMessageIdCollection.AllMessages</b>.</param>
		/// <param name="userState">User-defined object to identify the asynchronous operation.</param>
		/// <returns>Reference to the method result that can be used to track progress and
		/// the result of the asynchronous operation.</returns>
		/// <remarks><para>When the operation completes, <see cref="Imap.PurgeCompleted"/> event occurs.</para></remarks>
        public ExtendedAsyncResult PurgeAsync(ImapMessageIdCollection messageSet, object userState)
        {
            return PurgeAsync(messageSet, new ComponentPro.AsyncCompletedEventHandler(OnPurgeCompleted), userState);
        }

		/// <summary>
		/// Permanently remove messages from the server that were previously marked for deletion.
		/// </summary>
		/// <param name="messageSet">Collection of message unique identifiers to purge from the server, or
		/// <b>ImapMessageIdCollection.AllMessages</b>.</param>
		/// <returns>Reference to the method result that can be used to track progress and
		/// the result of the asynchronous operation.</returns>
		/// <remarks><para>When the operation completes, <see cref="Imap.PurgeCompleted"/> event occurs.</para></remarks>
        public ExtendedAsyncResult PurgeAsync(ImapMessageIdCollection messageSet)
        {
            return PurgeAsync(messageSet, new ComponentPro.AsyncCompletedEventHandler(OnPurgeCompleted), null);
        }
		
		/// <summary>
		/// Permanently remove all messages from the selected folder that were previously marked for deletion.
		/// </summary>
		/// <returns>Reference to the method result that can be used to track progress and
		/// the result of the asynchronous operation.</returns>
		/// <remarks><para>When the operation completes, <see cref="Imap.PurgeCompleted"/> event occurs.</para></remarks>
        public ExtendedAsyncResult PurgeAsync()
        {
            return PurgeAsync(ImapMessageIdCollection.AllMessages, new ComponentPro.AsyncCompletedEventHandler(OnPurgeCompleted), null);
        }
        
        /// <summary>
        /// Permanently remove all messages from the selected folder that were previously marked for deletion.
        /// </summary>
        /// <param name="callback">Asynchronous callback routine or <b>null</b> to defer callback
        /// processing to events.</param>
        /// <param name="userState">User-defined object to identify the asynchronous operation.</param>
        /// <returns>Reference to the method result that can be used to track progress and
        /// the result of the asynchronous operation.</returns>
        public ExtendedAsyncResult PurgeAsync(ComponentPro.AsyncCompletedEventHandler callback, object userState)
        {
            return PurgeAsync(ImapMessageIdCollection.AllMessages, callback, userState);
        }

        /// <summary>
        /// Permanently remove all messages from the selected folder that were previously marked for deletion.
        /// </summary>
        /// <param name="userState">User-defined object to identify the asynchronous operation.</param>
        /// <returns>Reference to the method result that can be used to track progress and
        /// the result of the asynchronous operation.</returns>
        /// <include file="Include/Imap.doc.xml" path="/Imap/Item[PurgeAsync][3]/*"/>
        public ExtendedAsyncResult PurgeAsync(object userState)
        {
            return PurgeAsync(ImapMessageIdCollection.AllMessages, new ComponentPro.AsyncCompletedEventHandler(OnPurgeCompleted), userState);
        }

		/// <event>
		/// <para>Occurs after an asynchronous flag operation completes
		/// successfully or fails due to an error or was aborted for any reason.</para>
		/// </event>
		public event ComponentPro.AsyncCompletedEventHandler FlagCompleted {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				bf += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				bf -= value;
			}
		}
		
		/// <event cref="FlagCompleted"/>
		protected virtual void OnFlagCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler h = bf;
			if ((h != null)) {
				h(sender, e);
			}
			

		}
    }
}
