using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Diagnostics;
using System.ComponentModel.Design.Serialization;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Imap protocol client class.
    /// </summary>
    public partial class Imap : System.ComponentModel.Component, INetClient, IAsyncProvider, ITraceSource
    {
        /// <summary>
        /// These three flags sit in the high bits above the public ImapEnvelopeParts values, so
        /// they can be OR-ed with caller-supplied parts without colliding, and Fetch tests them by
        /// exact equality or masking.
        /// </summary>
        const ImapEnvelopeParts FetchMessageContent = (ImapEnvelopeParts)0x10000000;
        const ImapEnvelopeParts FetchHeadersOnly = (ImapEnvelopeParts)0x20000000;
        const ImapEnvelopeParts FetchForceSeen = (ImapEnvelopeParts)0x40000000;

        /// <summary>
        /// Deletes the message identified by its unique id.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to delete.</param>
        public void DeleteMessage(string uniqueId)
        {
            // Only the Deleted flag is set; the message stays in the folder until the mailbox is
            // expunged.
            SetMessageFlagsSync(ImapMessageIdCollection.Build(uniqueId), ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Closes the connection to the IMAP server.
        /// </summary>
        string DisconnectSync()
        {
            // While a connection is still being set up there is no session to log out of, so the
            // socket is just shut down without taking the lock.
            if (_state == ImapState.Connecting)
            {
                Shutdown();
                return null;
            }

            Lock();
            try
            {
                string s;
                if (_state != ImapState.Disconnected)
                {
                    try
                    {
                        // LOGOUT is sent only from the Ready state; in other connected states the
                        // finally block shuts the socket down with no command sent.
                        if (_state == ImapState.Ready)
                        {
                            ImapResponse response = Execute("LOGOUT");
                            ReportNotifications();
                            // The selected folder is cleared because it refers to a session that
                            // no longer exists after LOGOUT.
                            _selectedFolder = null;
                            s = response.Description;
                            return s;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (ImapException)
                    {
                    }
                    finally
                    {
                        Shutdown();
                    }

                    s = "";
                }
                else
                {
                    Unlock();
                    s = "";
                }

                return s;
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the explicit cleanup keeps the finalizer from running
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        /// <param name="disposing">If false, the method is called by the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            ImapState oldState;

            // The state switch is made under _sync so that only the first Dispose call sees a
            // state other than Disposed and raises StateChanged.
            lock (_sync)
            {
                if (_state != ImapState.Disposed)
                {
                    oldState = _state;
                    _state = ImapState.Disposed;

                    // StateChanged is raised only on an explicit Dispose; from the finalizer,
                    // handlers and other managed objects must not be touched.
                    if (disposing)
                    {
                        RaiseStateChanged(oldState, ImapState.Disposed);
                    }
                }
            }

            // Shutdown runs on every Dispose(true) call, including repeated ones, while the
            // finalizer path calls Initialize instead.
            if (disposing)
            {
                Shutdown();
            }
            else
            {
                Initialize();
            }
        }

        /// <summary>
        /// Sends the specified command to the server.
        /// </summary>
        /// <param name="command">The command to send.</param>
        /// <param name="parameters">The parameters for the specified command.</param>
        /// <returns>The last response received.</returns>
        ImapResponse Execute(string command, params object[] parameters)
        {
            string identifier = WriteCommand(null, command, parameters);
            ImapResponse response = ReadImapResponse(command, ImapResponseKind.Command, identifier, false);
            ProcessResponse(command, response);
            return response;
        }

        /// <summary>
        /// Sends the specified command to the server.
        /// </summary>
        /// <param name="throwOnError">If true, the method throws an ImapException when the
        /// last response does not indicate the command completed successfully.</param>
        /// <param name="command">The command to send.</param>
        /// <param name="parameters">The parameters for the specified command.</param>
        /// <returns>The last response received.</returns>
        ImapResponse Execute(bool throwOnError, string command, params object[] parameters)
        {
            string identifier = WriteCommand(null, command, parameters);
            ImapResponse response = ReadImapResponse(command, ImapResponseKind.Command, identifier, false);
            ProcessResponse(command, response, throwOnError);
            return response;
        }

        /// <summary>
        /// Executes a command on the IMAP server.
        /// </summary>
        /// <param name="command">The name of the command.</param>
        /// <param name="parameters">The parameters for the command.</param>
        /// <returns>The status line returned by the server.</returns>
        ImapResponse ExecuteLockedSync(string command, object[] parameters)
        {
            Lock();
            try
            {
                CheckAuthenticated();
                // Authentication is checked under the lock so the state cannot change between the
                // check and the command.
                return Execute(command, parameters);
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Retrieves information from the selected folder.
        /// </summary>
        /// <param name="messageSet">Message ids.</param>
        /// <param name="fields">The parts of the envelope to fetch.</param>
        /// <param name="validity">The UID validity value for the selected folder.</param>
        ImapResponse Fetch(ImapMessageIdCollection messageSet, ImapEnvelopeParts fields, uint validity, bool ignoreMissingMessages, string partial, long partialOffset, Action<ImapMessage> action)
        {
            MessageListExecutor executor = new MessageListExecutor()
            {
                messageSet = messageSet,
                fetchFlags = fields,
                validity = validity,
                partialOffset = partialOffset,
                action = action,
                client = this
			};

            bool fetchMessage = (executor.fetchFlags & FetchMessageContent) == FetchMessageContent;
            // Reset is requested only when both FetchForceSeen and FetchMessageContent are set,
            // which is the combination GetMessageListInternalAction always passes; a plain content
            // fetch leaves shouldReset false.
            executor.shouldReset = (executor.fetchFlags & (FetchForceSeen | FetchMessageContent)) == (FetchForceSeen | FetchMessageContent);
            StringBuilder sb;
            // Exact equality matters here: headers-only is used only when no other part bit is
            // set, so combining FetchHeadersOnly with any envelope part falls through to the
            // general branch.
            if (executor.fetchFlags == FetchHeadersOnly){
                if (executor.messageSet.Type == ImapIdType.UniqueID)
                    sb = new StringBuilder("(UID BODY.PEEK[HEADER])");
                else
                    sb = new StringBuilder("(BODY.PEEK[HEADER])");
            } 
            else if (executor.fetchFlags == FetchMessageContent){
                var temp = new StringBuilder();
                temp.Append('(');
				if (executor.messageSet.Type == ImapIdType.UniqueID)
					temp.Append("UID ");
				temp.Append("BODY");
				if (_settings.DontMarkAsSeen)
					temp.Append(".PEEK");
				temp.Append("[]");
                // The partial string comes from GetMessageListInternal as "offset.count", for
                // example "100.50" for 50 bytes starting at byte 100, giving BODY[]<100.50>.
                if (partial != null){
					temp.Append('<');
					temp.Append(partial);
					temp.Append('>');
				}

                temp.Append(')');
                sb = temp;
            } 
            else {
                var temp = new StringBuilder();;
                temp.Append('(');
				// A UID FETCH already returns the UID, but asking for it explicitly also covers
				// sequence-number fetches that need the unique id filled in.
				if ((executor.fetchFlags & ImapEnvelopeParts.UniqueId) == ImapEnvelopeParts.UniqueId || executor.messageSet.Type== ImapIdType.UniqueID)
					temp.Append("UID ");
				if ((executor.fetchFlags & ImapEnvelopeParts.Size) == ImapEnvelopeParts.Size)
					temp.Append("RFC822.SIZE ");
				if ((executor.fetchFlags & ImapEnvelopeParts.Flags) == ImapEnvelopeParts.Flags)
					temp.Append("FLAGS ");
				if ((executor.fetchFlags & ImapEnvelopeParts.ReceivedDate) == ImapEnvelopeParts.ReceivedDate)
					temp.Append("INTERNALDATE ");
				// Full headers take precedence over ENVELOPE; when both parts are requested only
				// BODY.PEEK[HEADER] is sent.
				if ((executor.fetchFlags & ImapEnvelopeParts.FullHeaders) == ImapEnvelopeParts.FullHeaders)
					temp.Append("BODY.PEEK[HEADER] ");
                else if ((executor.fetchFlags & ImapEnvelopeParts.Envelope) == ImapEnvelopeParts.Envelope)
					temp.Append("ENVELOPE ");
				if ((executor.fetchFlags & ImapEnvelopeParts.Body) == ImapEnvelopeParts.Body || (executor.fetchFlags & ImapEnvelopeParts.MessageStructure) == ImapEnvelopeParts.MessageStructure)
					temp.Append("BODY ");
				// If no attribute was added, the builder still holds only "(", so RFC822.SIZE is
				// requested to keep the fetch list non-empty and every message still produces a
				// response line.
				if (temp.Length == 1)
					temp.Append("RFC822.SIZE ");
				if (fetchMessage){
					temp.Append("BODY");
					if (_settings.DontMarkAsSeen)
						temp.Append(".PEEK");
					temp.Append("[] ");
				}
				// Every item is appended with a trailing space, so the last space is overwritten
				// with the closing parenthesis, for example "(UID FLAGS " becomes "(UID FLAGS)".
				temp[temp.Length - 1] = ')';
                sb = temp;
            }

            StringBuilder pos = executor.messageSet.GetSequence(executor.validity);
            string command;
            if (executor.messageSet.Type == ImapIdType.UniqueID)
                command = "UID FETCH";
            else
                command = "FETCH";

			executor.processed = 0;
            executor.messageList = new ArrayList();
			// The tag returned by WriteCommand is kept on the executor so the response reader can
			// match the tagged completion line to this command.
			executor.response = WriteCommand(null, command, pos, sb);
            ImapResponse response = ReadResponse(command, ImapResponseKind.Command, executor.response, false, new Action<string, ArrayList>(executor.Fetch));
            bool throwOnError = true;
            // Only this exact server description is tolerated as a NO when missing messages may be
            // ignored; any other NO text still throws in ProcessResponse.
            if (ignoreMissingMessages && response.Code == ImapResponseCode.No && response.Description == "Some messages in the mailbox had previously been expunged and could not be returned.")
                throwOnError = false;

            ProcessResponse(command, response, throwOnError);
            return response;
        }

        /// <summary>
        /// Retrieves a list of messages from an IMAP server.
        /// </summary>
        /// <param name="messageSet">A list of UIDs of the messages to retrieve information on.</param>
        /// <param name="fields">The part of envelopes to fetch.</param>
        /// <param name="validity">The UID validity value for the selected folder.</param>
        void FetchMessageList(ImapMessageCollection list, ImapMessageIdCollection messageSet, ImapEnvelopeParts fields, uint validity, bool ignoreMissingMessages, string partial, long partialOffset, Action<ImapMessage> action)
        {
            // The fetch runs a second time for messages that came back incomplete, which gives the
            // server one retry before the missing set is treated as an error.
            ImapResponse response = Fetch(messageSet, fields, validity, ignoreMissingMessages, partial, partialOffset, action);
            PopulateCollection(list, response, fields, validity, _encoding, partialOffset);
            messageSet = list.RemoveMissingMessages(fields);
            if (messageSet != null){
                response = Fetch(messageSet, fields, validity, ignoreMissingMessages, partial, partialOffset, action);
                PopulateCollection(list, response, fields, validity, _encoding, partialOffset);
            }

            // After the retry any message still missing throws, unless the caller asked to ignore
            // missing messages, in which case the collection is returned without them.
            messageSet = list.RemoveMissingMessages(fields);
            if (messageSet != null && !ignoreMissingMessages)
                throw new ImapException("One or more messages missing.", MailClientExceptionStatus.ParsingError);
        }

        /// <summary>
        /// Parses the data returned by a 'BODY[section]' fetch.
        /// </summary>
        void FetchViews(ImapMessageCollection list, ImapEnvelopeParts fields)
        {
            // Views are loaded only when the Body part was requested, because the part list comes
            // from the BODY structure returned by that fetch.
            if ((fields & ImapEnvelopeParts.Body) != ImapEnvelopeParts.Body)
                return;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++){
                ImapMessage message = list[i];
                int index = message.MessageInboxIndex;
                string plainSection = null, htmlSection = null;
                bool notFound = false;

                // Only the first text/plain and the first text/html part of each message are
                // fetched; later parts of the same subtype are skipped.
                foreach (ImapMessagePart part in message.GetParts()){
                    if (part.Kind != MimeKind.Text)
                        continue;

                    switch(part.Subtype){
                        case "plain":
                            if (plainSection != null)
                                continue;
                            break;
                        case "html":
                            if (htmlSection != null)
                                continue;
                            break;
                        default:
                            continue;
                    }

                    sb.Length = 0;
		            sb.Append("(BODY");
		            if (_settings.DontMarkAsSeen)
			            sb.Append(".PEEK");
		            sb.Append("[");
		            sb.Append(part.Section);
		            sb.Append("])");
	                
                    // Execute is called with throwOnError false so that a NO reply can be checked
                    // against the one tolerated description before deciding whether to throw.
                    ImapResponse response = Execute(false, "FETCH", index, sb);
                    switch (response.Code){
                        case ImapResponseCode.No:
			                // Only this exact description marks the message as gone; every other
			                // NO or any BAD aborts the whole loop with an exception.
			                if (response.Description != "Some messages could not be FETCHed (Failure)")
				                throw new ImapException(response);
                            notFound = true;
                            break;
                        case ImapResponseCode.Bad:
			                throw new ImapException(response);
                    }

                    if (notFound)
                        break;

                    // process the ImapMessage response message / attachments
                    PopulateViews(message, part, response, _encoding);
                }

                // A message whose part could not be fetched is dropped from the list, and i is
                // stepped back so the element that shifts into slot i is not skipped.
                if (notFound){
                    list.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Determines whether a folder exists at the server.
        /// </summary>
        /// <param name="folder">Folder path.</param>
        public bool FolderExists(string folder)
        {
            return FolderExistsSync(folder);
        }

        /// <summary>
        /// Determines whether a folder exists at the server.
        /// </summary>
        /// <param name="folder">Folder path.</param>
        bool FolderExistsSync(string folder)
        {
            Lock();
            try
            {
                CheckAuthenticated();
                // An empty name or a lone separator refers to the root, which is always reported
                // as existing without asking the server.
                if (folder == null || folder.Length == 0 || folder == "\\" || folder == "/")
                    return true;

                if (ListFolderInternal(folder, false) == null)
                    return false;

                return true;
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Retrieves the current status of the client session.
        /// </summary>
        /// <returns>Session status.</returns>
        public MailClientSessionStatus GetSessionStatus()
        {
            if (_state == ImapState.Disposed)
                throw new ObjectDisposedException("Imap");

            // When not connected the status is returned without taking the lock or touching the
            // socket, with error code 0.
            if (!_connected)
                return new MailClientSessionStatus(false, (int)0);

            SocketException ex = GetSessionStatusInner();
            if (ex == null)
                return MailClientSessionStatus.OK;

            return new MailClientSessionStatus(false, ex.NativeErrorCode);
        }

        /// <summary>
        /// Retrieves the current status of the client session.
        /// </summary>
        /// <returns>Null if OK, else the SocketException causing the error.</returns>
        SocketException GetSessionStatusInner()
        {
            Lock();
            try
            {
                CheckConnected();
                ISocket isocket = _socket.Socket;
                if (isocket is ProxySocket)
                {
                    Socket socket = ((ProxySocket)isocket).Socket;
                    if (((ProxySocket)isocket).Socket == null)
                        return null;

                    // The socket's blocking mode is saved so it can be restored after the
                    // zero-byte probe switches it to non-blocking.
                    bool blocking = socket.Blocking;

                    try
                    {
                        socket.Blocking = false;
                        // A zero-length non-blocking send puts no data on the wire but still
                        // surfaces a socket error if the connection is broken.
                        socket.Send(new byte[1], 0, 0);
                    }
                    catch (SocketException ex)
                    {
                        int status = ex.NativeErrorCode;
                        // This one error code is treated as "still alive"; any other socket error
                        // shuts the session down and is returned to the caller.
                        if (status != 10035)
                        {
                            Shutdown();
                            return ex;
                        }
                    }

                    socket.Blocking = blocking;
                    return null;
                }

                if (isocket != null && SocketUtil.GetSessionStatus(isocket) != SocketState.Connected)
                {
                    // A socket that is not in the Connected state is reported as a SocketException
                    // with error code 10054.
                    return new SocketException(10054);
                }

                return null;
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Retrieves specific information about the server support for the specified extension.
        /// </summary>
        /// <param name="extension">The extension to retrieve information on.</param>
        string GetExtensionInfo(string extension)
        {
            // Matches the extension name as a whole space-separated token, at line start or end,
            // optionally followed by "=value" captured in group 1. For "AUTH=PLAIN AUTH=LOGIN" and
            // extension "AUTH" the result is "PLAIN LOGIN".
            string format = "(?:^|\\x20){0}(?:$|\\x20|=([^\\x20]*))";
            // The extension name is inserted into the pattern unescaped, so any regex characters
            // in it take effect as pattern syntax.
            string p = string.Format(format, extension);
            Regex r = new Regex(p, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match m = r.Match(_extensions);
            // Null means the extension is not advertised at all; an empty string means it is
            // advertised without a value.
            if (!m.Success)
                return null;
            StringBuilder sb = new StringBuilder();
            do
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(m.Groups[1].Value);
                m = m.NextMatch();
            } while (m.Success);

            return sb.ToString();
        }

        /// <summary>
        /// Retrieves details on a specific folder.
        /// </summary>
        /// <param name="folder">The path to the folder.</param>
        public Folder GetFolderInfo(string folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");
            
            if (folder.Length == 0)
                throw new ArgumentException("Parameter cannot be empty.", "folder");

            return GetFolderInfoSync(folder);
        }

        Folder GetFolderInfoSync(string folder)
        {
            // Asks for every STATUS item Folder.ParseStatus can read, in one round trip.
            StringBuilder sb = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
            ImapResponse response = ExecuteLockedSync("STATUS", new object[] { ImapTools.ConvertToModUTF7(folder), sb });
            ImapResponseLine line = response.FindFirstLine("STATUS", null);
            // A successful STATUS command without an untagged STATUS line is treated as an invalid
            // server response, not as an empty folder.
            if (line == null || line.Parameters == null)
                throw new ImapException(string.Format("Missing expected '{0}' response.", "STATUS"), MailClientExceptionStatus.InvalidResponse);

            ImapNode list = ImapNode.Parse(line.Parameters, response, _encoding);
            return Folder.ParseStatus(folder, list, _settings);
        }

        /// <summary>
        /// Retrieves the list of the available folders.
        /// </summary>
        public FolderCollection ListFolders()
        {
            return ListFolders("", false, false);
        }

        /// <summary>
        /// Retrieves the list of the available folders.
        /// </summary>
        public FolderCollection ListFolders(string folder)
        {
            return ListFolders(folder, false, false);
        }

        /// <summary>
        /// Retrieves the list of the available folders.
        /// </summary>
        public FolderCollection ListFolders(string folder, bool subscribedOnly)
        {
            return ListFolders(folder, subscribedOnly, false);
        }

        /// <summary>
        /// Retrieves the list of the available folders.
        /// </summary>
        public FolderCollection ListFolders(string folder, bool subscribedOnly, bool recursive)
        {
            return GetFolderListSync(folder, subscribedOnly, recursive);
        }
        
        FolderCollection GetFolderListSync(string folder, bool subscribedOnly, bool recursive)
        {
            Lock();
            try
            {
                CheckAuthenticated();
                // A plain folder name is looked up first so the server's own spelling and level
                // delimiter can be used to build the pattern, for example "Work" with "/" becoming
                // "Work/%".
                if (folder != null && folder.Length != 0 && folder != "\\" && folder != "/")
                {
                    if (folder.IndexOfAny(FolderSpecials) < 0)
                    {
                        Folder fld = ListFolderInternal(folder, true);
                        if (fld == null)
                            throw new ImapException("Folder not found.", MailClientExceptionStatus.OperationFailed);
                        folder = fld.Name;
                        if (fld.LevelsDelimiter.Length > 0 && !folder.EndsWith(fld.LevelsDelimiter))
                            folder += fld.LevelsDelimiter;
                        // '%' lists one level below the folder; '*' lists every level beneath it.
                        folder += recursive ? '*' : '%';
	                }
                    else
                    {
                        // A name already holding wildcard characters is passed through, except
                        // that a trailing wildcard is switched to match the recursive flag.
                        if (recursive)
                        {
                            if (folder.EndsWith("%"))
                                folder = folder.Substring(0, folder.Length - 1) + '*';
                        }
                        else if (folder.EndsWith("*"))
                            folder = folder.Substring(0, folder.Length - 1) + '%';
                    }
                }
                else
                    folder = recursive ? "*" : "%";

                string command;
                // XLIST is used only when the server supports it and it is enabled; LSUB takes
                // precedence when only subscribed folders are wanted.
                if (subscribedOnly)
                    command = "LSUB";
                else if ((_supportedExtensions & _enabledExtensions & ImapFeatures.XList) != ImapFeatures.None && _SeldaniaInitializeProcessResponseProcessResponseConnectSync != ImapResponseMsgType.SeldaniaField7)
                    command = "XLIST";
                else
                    command = "LIST";

                // The empty first argument is the reference name, so the pattern is taken from the
                // root; the folder is converted to IMAP modified UTF-7 first.
                ImapResponse response = Execute(command, "", ImapTools.ConvertToModUTF7(folder));
				FolderCollection list = new FolderCollection();
                
                foreach (ImapResponseLine line in response.GetLinesInternal()){
                    // Under XLIST, plain LIST lines in the reply are accepted as well; all other
                    // untagged lines are ignored.
                    if (line.Code != command && (command != "XLIST" || line.Code != "LIST"))
                        continue;
                    ImapNode p = ImapNode.Parse(line.Parameters, response, _encoding);
					Folder fld = Folder.ParseFolder(p, command, _settings);
					list.AddInternal(fld);
                }
                return list;
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Resolves the host to its IP addresses when the connection requires it.
        /// </summary>
        /// <param name="socketFactory">The socket factory used for the connection.</param>
        /// <param name="host">Host name to resolve.</param>
        /// <param name="port">Port number.</param>
        /// <returns>A set of IP addresses.</returns>
        static string[] GetIPAddresses(ISocketFactory socketFactory, string host, int port)
        {
            bool check = false;
		    // Host names are resolved to addresses here only for the hosts matched below, and only
		    // when connecting directly or through a SOCKS4 proxy, which needs an address rather
		    // than a name.
		    if (host.IndexOf("office365.", StringComparison.OrdinalIgnoreCase) >= 0 ||
                host.EndsWith("outlook.com", StringComparison.OrdinalIgnoreCase))
            {
                if (socketFactory == null)
			        check = true;
                else if(socketFactory is WebProxyEx wp)
                {
                    if(wp.ProxyType is ProxyType.None or ProxyType.Socks4)
                        check = true;
                }
            }

            // In every other case the host name is passed on unresolved and the proxy or socket
            // resolves it.
            if (!check)
                return new string[]{host};
            var ips = SocketUtil.GetIPs(host, port);
            var ipStrings = new string[ips.Count];
            for (int i = 0; i < ipStrings.Length; i++)
                ipStrings[i] = ips[i].ToString();

            return ipStrings;
        }

        #region GetMessageInfo & GetMessage methods
        #region GetMailMessageSync
        /// <summary>
        /// Retrieves the message with the specified zero-based index within the folder inbox.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        public MailMessage DownloadMailMessage(int messageInboxIndex)
        {
            return GetMailMessageSync(messageInboxIndex);
        }

        /// <summary>
        /// Retrieves the message with the specified unique id.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        public MailMessage DownloadMailMessage(string uniqueId)
        {
            return GetMailMessageSync(uniqueId);
        }

        MailMessage GetMailMessageSync(int messageInboxIndex)
        {
            MimeMessage msg = DownloadMimeMessage(messageInboxIndex);

            return new MailMessage(msg);
        }

        MailMessage GetMailMessageSync(string uniqueId)
        {
            MimeMessage msg = DownloadMimeMessage(uniqueId);

            return new MailMessage(msg);
        }
        #endregion

        #region GetMessageSync

        /// <summary>
        /// Retrieves the message with the specified zero-based index within the mail box,
        /// including its content data.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="output">Stream where the message will be saved.</param>
        public long DownloadMessage(int messageInboxIndex, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            // -1 offset and -1 length ask for the whole message, not a partial range.
            return GetMessageSync(messageInboxIndex, output, -1L, -1);
        }

        /// <summary>
        /// Retrieves the message with the specified unique id, including
        /// its content data.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="output">Stream where the message will be saved.</param>
        public long DownloadMessage(string uniqueId, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            return GetMessageSync(uniqueId, output, -1L, -1);
        }

        /// <summary>
        /// Retrieves the message with the specified zero-based index within the mail box,
        /// including its content data.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="fileName">Path of file where the message will be saved.</param>
        public long DownloadMessage(int messageInboxIndex, string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            // The id is validated before any network work so that a bad id never creates or
            // truncates the target file.
            ImapMessageIdCollection.Validate(messageInboxIndex);

            return GetMessageSync(messageInboxIndex, fileName);
        }

        /// <summary>
        /// Retrieves the message with the specified unique id, including
        /// its content data.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="fileName">Path of file where the message will be saved.</param>
        public long DownloadMessage(string uniqueId, string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            ImapMessageIdCollection.Validate(uniqueId);

            return GetMessageSync(uniqueId, fileName);
        }

        /// <summary>
        /// Retrieves a message partially with the specified zero-based index within the mail box,
        /// including its content data.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="output">Stream where the message will be appended.</param>
        /// <param name="remoteOffset">Offset of the message in the remote location.</param>
        /// <param name="length">Bytes to retrieve from the specified remote offset.</param>
        public long DownloadMessage(int messageInboxIndex, Stream output, long remoteOffset, int length)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            // Negative offsets are rejected here, while -1 is passed internally by the
            // full-download overloads to mean "whole message".
            if (remoteOffset < 0L)
                throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");

            return GetMessageSync(messageInboxIndex, output, remoteOffset, length);
        }

        /// <summary>
        /// Retrieves a message partially with the specified unique id, including
        /// its content data.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="output">Stream where the message will be appended.</param>
        /// <param name="remoteOffset">Offset of the message in the remote location.</param>
        /// <param name="length">Bytes to retrieve from the specified remote offset.</param>
        public long DownloadMessage(string uniqueId, Stream output, long remoteOffset, int length)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            if (remoteOffset < 0L)
                throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");

            return GetMessageSync(uniqueId, output, remoteOffset, length);
        }

        /// <summary>
        /// Retrieves a message partially with the specified zero-based index within the mail box,
        /// including its content data.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="fileName">Path of file where the message will be appended.</param>
        /// <param name="remoteOffset">Offset of the message in the remote location.</param>
        /// <param name="length">Bytes to retrieve from the specified remote offset.</param>
        public long DownloadMessage(int messageInboxIndex, string fileName, long remoteOffset, int length)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            if (remoteOffset < 0L)
                throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");

            ImapMessageIdCollection.Validate(messageInboxIndex);

            return GetMessageSync(messageInboxIndex, fileName, remoteOffset, length);
        }

        /// <summary>
        /// Retrieves a message partially with the specified unique id,
        /// including its content data.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="fileName">Path of file where the message will be appended.</param>
        /// <param name="remoteOffset">Offset of the message in the remote location.</param>
        /// <param name="length">Bytes to retrieve from the specified remote offset.</param>
        public long DownloadMessage(string uniqueId, string fileName, long remoteOffset, int length)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            if (remoteOffset < 0L)
                throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");

            ImapMessageIdCollection.Validate(uniqueId);

            return GetMessageSync(uniqueId, fileName, remoteOffset, length);
        }
        #endregion

        #region Message headers
        /// <summary>
        /// Retrieves the raw headers of the message with the specified zero-based index 
        /// within the mail box.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="output">Stream where the message headers will be written.</param>
        public long DownloadMessageHeaders(int messageInboxIndex, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            return GetMessageHeadersSync(messageInboxIndex, output);
        }

        /// <summary>
        /// Retrieves the raw headers of the message with the specified unique id. 
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="output">Stream where the message headers will be written.</param>
        public long DownloadMessageHeaders(string uniqueId, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            return GetMessageHeadersSync(uniqueId, output);
        }

        long GetMessageHeadersSync(int messageInboxIndex, Stream output)
        {
            // Headers-only is passed as the whole field set so Fetch takes its BODY.PEEK[HEADER]
            // branch, which never sets the Seen flag.
            byte[] headers = GetMessageInternal(messageInboxIndex, FetchHeadersOnly, -1, -1);
            output.Write(headers, 0, headers.Length);
            return headers.Length;
        }

        long GetMessageHeadersSync(string uniqueId, Stream output)
        {
            byte[] headers = GetMessageInternal(uniqueId, FetchHeadersOnly, -1, -1);
            output.Write(headers, 0, headers.Length);
            return headers.Length;
        }
        #endregion

        #region Message info
        /// <summary>
        /// Retrieves header and details of the ImapMessage with the specified 
        /// zero-based index within the folder.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message to retrieve.</param>
        /// <param name="fields">Specific fields to retrieve. Leave 0 to retrieve the default.</param>
        public ImapMessage DownloadImapMessage(int messageInboxIndex, ImapEnvelopeParts fields)
        {
            return GetMessageInfoSync(messageInboxIndex, fields);
        }

        /// <summary>
        /// Retrieves header and details of the ImapMessage with the specified 
        /// unique id.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message to retrieve.</param>
        /// <param name="fields">Specific fields to retrieve. Leave empty to retrieve all fields.</param>
        public ImapMessage DownloadImapMessage(string uniqueId, ImapEnvelopeParts fields)
        {
            return GetMessageInfoSync(uniqueId, fields);
        }

        ImapMessage GetMessageInfoSync(int messageInboxIndex, ImapEnvelopeParts fields)
        {
            // Messages are fetched with missing ones not ignored, so an expunged message ends in
            // an exception instead of a null result.
            ImapMessageCollection col = GetMessageListInternal(ImapMessageIdCollection.Build(messageInboxIndex), fields, false, 0, -1, null);
            ImapMessage message = col.Find(messageInboxIndex);
            if (message == null)
                throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailed);
            message.ApplyFields(fields);
            return message;
        }

        ImapMessage GetMessageInfoSync(string uniqueId, ImapEnvelopeParts fields)
        {
            ImapMessageCollection col = GetMessageListInternal(ImapMessageIdCollection.Build(uniqueId), fields, false, 0, -1, null);
            ImapMessage message = col.Find(uniqueId);
            if (message == null)
                throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailed);
            message.ApplyFields(fields);
            return message;
        }
        #endregion

        /// <summary>
        /// Retrieves a specific part of a message from the selected folder.
        /// </summary>
        byte[] GetMessageInternal(int messageInboxIndex, ImapEnvelopeParts fields, long partialOffset, int partialCount)
        {
            ImapMessageIdCollection msgSet = ImapMessageIdCollection.Build(messageInboxIndex);
            ImapMessageCollection list = GetMessageListInternal(msgSet, fields, false, partialOffset, partialCount, null);
            ImapMessage msg = list.Find(messageInboxIndex);
            if (msg == null)
                throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailed);

            byte[] result;
            // RawHeaders is read only for a headers-only fetch; every other field set returns
            // RawMessage.
            if (fields == FetchHeadersOnly)
                result = msg.RawHeaders;
            else
                result = msg.RawMessage;
            // An OK reply carrying no literal data still fails, rather than returning an empty
            // array.
            if (result == null)
                throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailed);
            return result;
        }

        /// <summary>
        /// Retrieves a specific part of a message from the selected folder.
        /// </summary>
        byte[] GetMessageInternal(string uniqueId, ImapEnvelopeParts fields, long partialOffset, int partialCount)
        {
            ImapMessageIdCollection msgSet = ImapMessageIdCollection.Build(uniqueId);
            ImapMessageCollection list = GetMessageListInternal(msgSet, fields, false, partialOffset, partialCount, null);
            ImapMessage msg = list.Find(uniqueId);
            if (msg == null)
                throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailed);

            byte[] result;
            if (fields == FetchHeadersOnly)
                result = msg.RawHeaders;
            else
                result = msg.RawMessage;
            if (result == null)
                throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailed);
            return result;
        }
        #endregion

        #region GetMessageList methods
        /// <summary>
        /// Retrieves a list of ImapMessage from the selected folder.
        /// </summary>
        public ImapMessageCollection ListMessages()
        {
            return GetMessageListSync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope);
        }

        /// <summary>
        /// Retrieves a list of ImapMessage objects with the specified zero-based index 
        /// within the folder.
        /// </summary>
        /// <param name="messageSet">Message indexes.</param>
        public ImapMessageCollection ListMessages(ImapMessageIdCollection messageSet)
        {
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            return GetMessageListSync(messageSet, ImapEnvelopeParts.Envelope);
        }


        /// <summary>
        /// Retrieves a list of ImapMessage from the selected folder.
        /// </summary>
        /// <param name="parts">Message parts to retrieve.</param>
        public ImapMessageCollection ListMessages(ImapEnvelopeParts parts)
        {
            // A zero parts mask is rejected because ApplyFields and the fetch builder would have
            // nothing to request.
            if (parts == 0)
                throw new ArgumentException("No parts specified.", "parts");
            return GetMessageListSync(ImapMessageIdCollection.InternalAll, parts);
        }

        /// <summary>
        /// Retrieves a list of ImapMessage objects with the specified zero-based index 
        /// within the folder.
        /// </summary>
        /// <param name="messageSet">Message inbox indexes.</param>
        /// <param name="parts">Message parts to retrieve.</param>
        public ImapMessageCollection ListMessages(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts)
        {
            if (parts == 0)
                throw new ArgumentException("No parts specified.", "parts");
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            return GetMessageListSync(messageSet, parts);
        }

        ImapMessageCollection GetMessageListInternal(ImapMessageIdCollection messageSet, ImapEnvelopeParts fields, bool ignoreMissingMessages, long partialOffset, int partialCount, Action<ImapMessage> action)
        {
            // An empty id set returns before locking or checking authentication, so it succeeds
            // even while disconnected.
            if (messageSet.Count == 0)
                return new ImapMessageCollection();

            Lock();
            try
            {
                CheckAuthenticated();
                if (_selectedFolder == null)
                    throw new InvalidOperationException("No folder is selected.");

                // An empty count may only mean the folder state is stale; NOOP lets the server
                // report new EXISTS data before the empty result is trusted.
                if (_selectedFolder.TotalMessages == 0)
                {
                    Execute("NOOP");

                    if (_selectedFolder.TotalMessages == 0)
                        return new ImapMessageCollection();
                }

                // UidValidity is reinterpreted bit-for-bit as uint; unchecked stops a value above
                // int.MaxValue stored as a negative number from throwing.
                uint uidValidity = unchecked((uint)_selectedFolder.UidValidity);

                string partial;
                // A partial range is built when an offset above zero is given, or when a count is
                // given with a non-negative offset. With offset 0 and count -1, which the list and
                // info paths pass, no range is sent and the whole item is fetched.
                if (partialOffset > 0L || (partialCount >= 0 && partialOffset >= 0L))
                {
                    if (partialCount >= 0)
                        partial = string.Format("{0}.{1}", partialOffset, partialCount);
                    else
                        partial = string.Format("{0}.{1}", partialOffset, int.MaxValue);
		        }
		        else
                {
                    // Normalising to -1 marks "no partial fetch" for the code further down, so 0
                    // and -1 offsets with no count behave the same.
                    partialOffset = -1L;
			        partialCount = -1;
			        partial = null;
                }

                ImapMessageCollection result = new ImapMessageCollection();
                FetchMessageList(result, messageSet, fields, uidValidity, ignoreMissingMessages, partial, partialOffset, action);
                // Per-part text views are fetched only when no per-message callback is used, so
                // streaming callers never trigger the extra FETCH round trips.
                if (action == null)
                    FetchViews(result, fields);

                return result;
            }
            catch(Exception ex){
                ProcessException(ex);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        void GetMessageListInternalAction(ImapMessageIdCollection messageSet, ImapEnvelopeParts fields, Action<ImapMessage> action)
        {
            // The forced-seen and content flags are always added for the callback path, which is
            // what makes Fetch set shouldReset.
            GetMessageListInternal(messageSet, FetchForceSeen | FetchMessageContent | fields, false, -1, -1, action);
        }

        ImapMessageCollection GetMessageListSync(ImapMessageIdCollection messageSet, ImapEnvelopeParts fields)
        {
            // List calls tolerate messages expunged meanwhile, while single-message calls pass
            // false and throw when a message is missing.
            ImapMessageCollection collection = GetMessageListInternal(messageSet, fields, true, 0, -1, null);
            collection.ApplyFields(fields);
            return collection;
        }
        #endregion

        #region GetMessageBody Methods
        #region GetMessagePart

        /// <summary>
        /// Retrieves a specific part of a message identified by its part id.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message containing the part to retrieve.</param>
        /// <param name="partId">Id for the part to retrieve.</param>
        public byte[] DownloadMessagePart(int messageInboxIndex, string partId)
        {
            return GetMessagePartSync(ImapMessageIdCollection.Build(messageInboxIndex), partId, null, false);
        }

        /// <summary>
        /// Retrieves a specific part of a message identified by its unique id.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message containing the part to retrieve.</param>
        /// <param name="partId">Id for the part to retrieve.</param>
        public byte[] DownloadMessagePart(string uniqueId, string partId)
        {
            return GetMessagePartSync(ImapMessageIdCollection.Build(uniqueId), partId, null, false);
        }

        /// <summary>
        /// Retrieves a specific part of a message identified by its part id.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message containing the part to retrieve.</param>
        /// <param name="partId">Id for the part to retrieve.</param>
        /// <param name="output">Stream where the message part will be written.</param>
        public void DownloadMessagePart(int messageInboxIndex, string partId, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");
            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            // True directs the part into the stream; the byte[] overloads pass null and false.
            GetMessagePartSync(ImapMessageIdCollection.Build(messageInboxIndex), partId, output, true);
        }

        /// <summary>
        /// Retrieves a specific part of a message identified by its unique id.
        /// </summary>
        /// <param name="uniqueId">Unique id of the message containing the part to retrieve.</param>
        /// <param name="partId">Id for the part to retrieve.</param>
        /// <param name="output">Stream where the message part will be written.</param>
        public void DownloadMessagePart(string uniqueId, string partId, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");
            if (!output.CanWrite)
                throw new IOException("Stream is not writable.");

            GetMessagePartSync(ImapMessageIdCollection.Build(uniqueId), partId, output, true);
        }
        #endregion
        #endregion
    }
}
