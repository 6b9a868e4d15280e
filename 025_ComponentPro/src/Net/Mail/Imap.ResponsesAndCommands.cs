/*
 * Implements the IMAP client's command and response cycle: a session lock, a command write, then a
 * read of the tagged reply. ReadLine and ReadLineWithLiterals pull raw lines and literal byte
 * blocks off the socket. ReadResponse groups them into one ImapResponse, ending at the tag, a
 * continuation or the end of available data. ProcessResponse turns each untagged line into queued
 * update notifications or folder state, then checks the final status. The public operations
 * (purge, search, flag, select, rename, checkpoint, STARTTLS) share one pattern: Lock, check the
 * session, Execute, route failures through ProcessException, and Unlock in finally. _state and
 * _transferState change only through SetState and SetTransferState, which raise the change events.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.Globalization;

namespace ComponentPro.Net.Mail {
    public partial class Imap : System.ComponentModel.Component, INetClient, ComponentPro.IAsyncProvider, ComponentPro.Diagnostics.ITraceSource {
        /// <summary>
        /// Walks every line of a response in order and passes the line's index to each
        /// notification, so handlers can locate the line. The command name decides how some lines
        /// are treated. It is null when no command of ours was running.
        /// </summary>
        private void ProcessResponse(string command, ImapResponse response, bool throwOnError) {
            if (response == null) {
                throw new ArgumentNullException("response");
            }

            var lines = response.GetLinesInternal();
            for (var line = 0; line < lines.Length; line++) {
                var l = lines[line];
                var code = l.Code;
                // An OK line that carries PERMANENTFLAGS, UNSEEN, UIDVALIDITY or UIDNEXT as its
                // optional code is renamed to that code. The next switch then handles it as folder
                // data rather than as a plain OK. For example, "* OK [UIDNEXT 42]" reaches the
                // UIDNEXT case.
                switch (code) {
                    case "OK":
                        switch (l.OptionalCode) {
                            case "PERMANENTFLAGS":
                            case "UNSEEN":
                            case "UIDVALIDITY":
                            case "UIDNEXT":
                                code = l.OptionalCode;
                                break;
                        }
                        break;
                }

                switch (code) {
                    case "EXPUNGE":

                        if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null) {
                            // Can't receive EXPUNGE responses from the server while processing these commands.

                            throw new ImapException("Unexpected IMAP EXPUNGE response.", MailClientExceptionStatus.InvalidResponse);
                        } else if (_CproInitializeProcessResponseProcessResponseConnectSync != ImapResponseMsgType.const_4 &&
                            response.Kind == ImapResponseKind.Continuation) {
                            throw new ImapException("Unexpected IMAP EXPUNGE response.", MailClientExceptionStatus.InvalidResponse);
                        }

                        // The final argument is true only when the EXPUNGE line came back from our
                        // own EXPUNGE command.
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.MessageRemoved, response, line, command == "EXPUNGE"));
                        break;
                    case "FLAGS":
                    case "PERMANENTFLAGS":
                        // Flag lists only matter while a folder is selected; with no selection
                        // they are dropped.
                        if (_selectedFolder != null) {
                            if (!_settings.EnableKeywordCheck) {
                                l.FixResponse(_CproInitializeProcessResponseProcessResponseConnectSync);
                            }

                            var parameters = l.Parameters;
                            var node = ImapNode.Parse(parameters, response, _encoding);
                            // The parameters must parse to exactly one node that is itself a list,
                            // such as "(\Seen \Deleted)". Any other shape is ignored rather than
                            // rejected.
                            if (node.Count == 1) {
                                node = node.GetNode(0) as ImapNode;
                                if (node != null) {
                                    var flags = ImapTools.ParseFlags(node);
                                    // Recent is cleared because Flag refuses to let the client set
                                    // it; only the server assigns it.
                                    flags &= ~ImapMessageFlags.Recent;
                                    _selectedFolder.SetFlags(code, flags);
                                }
                            }
                        }
                        break;
                    case "EXISTS":
                        // The final argument marks counts that arrive as part of selecting a
                        // folder, as opposed to counts pushed while another command runs.
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.MessageCount, response, line, command == "SELECT" || command == "EXAMINE"));
                        break;
                    case "RECENT":
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.RecentMessages, response, line, command == "SELECT" || command == "EXAMINE"));
                        break;
                    case "UNSEEN":
                    case "UIDVALIDITY":
                    case "UIDNEXT":
                        // The value is stored as raw parameter text; the folder parses it along
                        // with the command that produced it.
                        if (_selectedFolder != null) {
                            var value = l.Parameters;
                            _selectedFolder.SetParameter(code, value, command);
                        }
                        break;
                    case "FETCH":
                        // FETCH data produced by our own FETCH or UID FETCH is left for that
                        // caller to read from the response. Other FETCH lines become MessageInfo
                        // notifications.
                        if (command != "FETCH" && command != "UID FETCH") {
                            _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.MessageInfo, response, line, false));
                        }
                        break;
                    case "BYE":
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.ClosingConnection, response, line, command == "LOGOUT"));
                        break;
                    case "ALERT":
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.Alert, response, line, false));
                        break;
                    case "NO":
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.Failure, response, line, false));
                        break;
                    case "BAD":
                        _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.ProtocolError, response, line, false));
                        break;
                    case "OK":
                        // The tagged OK of a normal command is the last line and is not reported
                        // as Success. OK lines earlier in the response are reported. So is any OK
                        // when the response was read opportunistically (Available) or as
                        // command-or-continuation.
                        if (line < lines.Length - 1 || response.Kind == ImapResponseKind.Available || response.Kind == ImapResponseKind.CommandOrContinuation) {
                            _notifications.Enqueue(new ImapUpdateEventArgs(_asyncOperation, ImapUpdateEvent.Success, response, line, false));
                        }
                        break;
                }
            }

            // After the per-line work, the overall code is checked against how the response ended.
            // An Ok result must come from a tagged command reply. A continuation request must have
            // ended on a "+" line. BAD and NO throw only when throwOnError is set; otherwise the
            // caller inspects the response.
            switch (response.Code) {
                case ImapResponseCode.Ok:
                    if (response.Kind != ImapResponseKind.Command) {
                        throw new ImapException("Server response ended prematurely.", MailClientExceptionStatus.InvalidResponse);
                    }
                    break;
                case ImapResponseCode.ContinuationRequest:
                    if (response.Kind != ImapResponseKind.Continuation) {
                        throw new ImapException("Unexpected continuation request received from the server.", MailClientExceptionStatus.InvalidResponse);
                    }
                    break;
                case ImapResponseCode.Bad:
                case ImapResponseCode.No:
                    if (throwOnError) {
                        throw new ImapException(response);
                    }
                    break;
                case ImapResponseCode.Unsolicited:
                    break;
                default:
                    throw new ImapException(String.Format(CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.RawCode), MailClientExceptionStatus.ProtocolError);
            }
        }

        public void Purge() {
            Purge(ImapMessageIdCollection.AllMessages);
        }

        /// <summary>
        /// A null set or the "all" set purges every message marked deleted with plain EXPUNGE. A
        /// specific set must use unique IDs, because the UID EXPUNGE form it needs takes UIDs. That
        /// form is allowed only when UIDPLUS is both supported by the server and enabled locally;
        /// both masks are ANDed with the flag.
        /// </summary>
        public void Purge(ImapMessageIdCollection messageSet) {
            // Make sure the message range is unique-id based if defined.

            if (messageSet != null && !messageSet.IsAll) {
                if (!messageSet.IsUniqueIdSet) {
                    throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
                }

                if ((_supportedExtensions & _enabledExtensions & ImapFeatures.UidPlus) == 0) {
                    throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
                }
            }

            PurgeSync(messageSet);
        }

        /// <summary>
        /// The folder check runs after the authentication check, inside the lock. Both failures go
        /// through ProcessException before being rethrown.
        /// </summary>
        private void PurgeSync(ImapMessageIdCollection messageSet) {
            Lock();

            try {
                CheckAuthenticated();

                if (_selectedFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }

                if (messageSet != null && !messageSet.IsAll) {
                    // Execute gets "UID" as the command and "EXPUNGE" as its first parameter.
                    // SendCommandSync handles the same split by folding a leading string after UID
                    // into the command name.
                    Execute("UID", "EXPUNGE", messageSet);
                } else {
                    Execute("EXPUNGE");
                }
            }
            catch (Exception ex) {
                ProcessException(ex);
                throw;
            }
            finally {
                Unlock();
            }
        }

        /// <summary>
        /// Fixed wrapper that reads with no literal callback.
        /// </summary>
        private ImapResponse ReadImapResponse(string command, ImapResponseKind kind, string tag, bool idle)
        {
          return ReadResponse(command, kind, tag, idle, null);
        }

        /// <summary>
        /// Switches to Reading and restarts the timeout before blocking, so the wait for each line
        /// is timed on its own.
        /// </summary>
        private string ReadLine() {
            string retval;

            try {
                SetState(ImapState.Reading);
                ResetTimeout();

                var line = _socket.ReceiveLine(out var read);
                ReportResponseRead(line);

                retval = line;
            }
            catch (ImapException ex) {
                // A closed connection leaves the client unusable, so the session is torn down
                // before the exception continues. Other ImapException statuses pass through with
                // the connection kept.
                if (ex.Status == MailClientExceptionStatus.ConnectionClosed) {
                    Shutdown();
                }

                throw;
            }
            catch (SocketException ex) {
                // Socket errors are always fatal here: the connection is shut down and the error
                // is rewrapped with SocketError status.
                Shutdown();
                throw new ImapException(ex.Message, ex, MailClientExceptionStatus.SocketError);
            }

            return retval;
        }

        /// <summary>
        /// Reads one logical response line, pulling in every literal it announces. A line ending in
        /// "{n}" is followed by n raw bytes and then the rest of the line. Each literal's bytes go
        /// into the literals list. The marker in the returned text is rewritten to "{index}", the
        /// literal's position in that list, so later parsing finds the bytes by index instead of by
        /// size.
        /// </summary>
        private string ReadLineWithLiterals(string command, ArrayList literals)
        {
          var line = ReadLine();
          if (line.Length < 1)
          {
            throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
          }

          // Lines without a trailing literal marker are returned as they are, with nothing added
          // to literals.
          if (!line.EndsWith("}"))
          {
            return line;
          }

          var result = new StringBuilder();
          while (true)
          {
            // The search for '{' starts just before the closing '}'. The first '}' after it must
            // be the last character, so "{12}" at the end qualifies and anything else is rejected.
            // For "* 1 FETCH (BODY[] {12}", the text between the braces is "12".
            var start = line.LastIndexOf('{', line.Length - 2);
            if (start < 0 || line.IndexOf('}', start + 1) != line.Length - 1)
            {
              throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
            }

            int length;
            try
            {
              // A length that fails to parse as an int becomes zero, so no bytes are read for it.
              length = int.Parse(line.Substring(start + 1, line.Length - start - 2), CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
              length = 0;
            }
            catch (FormatException)
            {
              length = 0;
            }

            if (length < 0)
            {
              throw new ImapException("Server response contains invalid literal.", MailClientExceptionStatus.InvalidResponse);
            }

            byte[] data;
            if (length > 0)
            {
              // Progress events are raised only for FETCH or UID FETCH literals larger than 128
              // bytes. Small literals and other commands transfer silently.
              var reportProgress = (command == "FETCH" || command == "UID FETCH") && length > 128;
              var received = 0;
              if (reportProgress)
              {
                SetTransferState(null, null, ImapTransferState.Downloading, length);
              }

              try
              {
                // The buffer starts at up to 64 KiB and doubles when full, capped at the literal
                // length. For 200000 bytes it grows 65536, then 131072, then 200000, so a large
                // literal is not allocated in full before data arrives.
                data = new byte[Math.Min(65536, length)];
                while (received < length)
                {
                  // The timeout restarts before every chunk, so only a stalled transfer times out,
                  // not a long one.
                  ResetTimeout();
                  if (received == data.Length)
                  {
                    var grown = new byte[(int)Math.Min((long)length, (long)data.Length * 2)];
                    Buffer.BlockCopy(data, 0, grown, 0, received);
                    data = grown;
                  }
                  // Each receive asks for at most 64 KiB and never more than the space left in the
                  // buffer. The received count moves by what the socket actually returned.
                  var read = _socket.ReceiveData(data, received, Math.Min(65536, data.Length - received));
                  received += read;
                  if (reportProgress)
                  {
                    RaiseTransferProgress(null, null, received, read, length);
                  }
                }
              }
              catch (ImapException ex)
              {
                if (ex.Status == MailClientExceptionStatus.ConnectionClosed)
                {
                  Shutdown();
                }
                throw;
              }
              catch (SocketException ex)
              {
                Shutdown();
                throw new ImapException(ex.Message, ex, MailClientExceptionStatus.SocketError);
              }
              finally
              {
                if (reportProgress)
                {
                  // Runs in finally so the Downloading state is cleared even when the read fails.
                  SetTransferState(null, null, ImapTransferState.None, 0);
                }
              }

              ReportResponseRead(length);
            }
            else
            {
              data = new byte[0];
            }

            // The size marker is replaced by the literal's index before the bytes are added. For
            // the first literal, "* 1 FETCH (BODY[] {12}" becomes "* 1 FETCH (BODY[] {0}". If the
            // next line is ")", the result is "* 1 FETCH (BODY[] {0})".
            line = line.Substring(0, start) + "{" + literals.Count + "}";
            result.Append(line);
            literals.Add(data);

            // The line after a literal may announce another literal, so the loop repeats until a
            // line no longer ends in '}'.
            line = ReadLine();
            if (!line.EndsWith("}"))
            {
              result.Append(line);
              return result.ToString();
            }
          }
        }

        /// <summary>
        /// Gathers untagged "* " lines until the reply ends. It stops at a line starting with the
        /// tag (the command's completion), at a "+" continuation request, or, for Available reads,
        /// when no more data is waiting. literalAction, when given, sees each line and the literals
        /// collected so far.
        /// </summary>
        private ImapResponse ReadResponse(string command, ImapResponseKind kind, string tag, bool idle, Action<string, ArrayList> literalAction)
        {
          // A blocking read is legal only while a command is waiting for its reply, that is, in
          // the Reading state.
          if (kind != ImapResponseKind.Available)
          {
            switch (_state)
            {
              case ImapState.Reading:
                break;
              case ImapState.Disposed:
                throw new System.ObjectDisposedException("Imap");
              default:
                throw new System.InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
            }
          }
          else
          {
            // An Available read is a non-blocking check for unsolicited data. It returns null when
            // the socket has nothing waiting, and moves to Reading only when data is present.
            if (!_socket.Poll(1))
            {
              return null;
            }
            SetState(ImapState.Reading);
          }

          ArrayList lines = new ArrayList();
          ArrayList literals = new ArrayList();
          string line;
          do
          {
            line = ReadLineWithLiterals(command, literals);
            if (literalAction != null)
            {
              literalAction(line, literals);
            }

            // The tag is matched as a prefix. It must be followed by a space, and the rest becomes
            // the status text. Reaching the tag finishes the command, so the state returns to
            // Ready.
            if (tag != null && line.StartsWith(tag))
            {
              // CommandOrContinuation settles to whichever way the reply actually ended; the same
              // happens for continuations below.
              if (kind == ImapResponseKind.CommandOrContinuation)
              {
                kind = ImapResponseKind.Command;
              }
              SetState(ImapState.Ready);
              if (line.Length > tag.Length && line[tag.Length] == ' ')
              {
                line = line.Substring(tag.Length + 1);
                return new ImapResponse(lines, line, kind, literals);
              }
              throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
            }

            if (line.StartsWith("+ ") || line == "+")
            {
              if (kind == ImapResponseKind.CommandOrContinuation)
              {
                kind = ImapResponseKind.Continuation;
              }
              // After "+", the client normally has to send more data, so the state becomes
              // Sending. In idle mode the client keeps waiting instead.
              if (!idle)
              {
                SetState(ImapState.Sending);
              }
              return new ImapResponse(lines, line, kind, literals);
            }

            // Anything else must be an untagged line "* " with at least one character of content.
            // For example, "* 3 EXISTS" is kept, while a bare "*" or a foreign tag throws.
            if (!line.StartsWith("* ") || line.Length < 3)
            {
              throw new ImapException("Invalid IMAP response.", MailClientExceptionStatus.InvalidResponse);
            }
            lines.Add(line);

            // break if there are no more lines to read
          } while (kind != ImapResponseKind.Available || _socket.Poll(1));

          // Only Available reads reach this point, once the socket has no more data. There is no
          // final tagged line, so the status text is null.
          return new ImapResponse(lines, null, kind, literals);
        }

        /// <summary>
        /// Completes a command started by SendCommandSync. _tag holds the uppercased command name
        /// and goes in as the command. _command holds the value WriteCommand returned and is the
        /// tag the reply must start with. Errors are not thrown from the reply's status; the caller
        /// receives the response.
        /// </summary>
        private ImapResponse ReadResponseSync() {
            ImapResponse retval;

            Lock();

            try {
                CheckConnected();

                var response = ReadImapResponse(_tag, ImapResponseKind.Command, _command, false);
                ProcessResponse(_tag, response, false);
                retval = response;
            }
            catch (Exception ex) {
                ProcessException(ex);
                throw;
            }
            finally {
                // Both fields are cleared in finally, on success and on failure, so a later
                // ReadResponseSync fails instead of reading against a stale command.
                _tag = null;
                _command = null;
                Unlock();
            }

            return retval;
        }

        public void RenameFolder(string folder, string newFolderName) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }

            if (newFolderName == null) {
                throw new ArgumentNullException("newFolderName");
            }

            if (newFolderName.Length == 0) {
                throw new ArgumentException("Parameter cannot be empty.", "newFolderName");
            }

            // Both names are converted to modified UTF-7 for the wire, so non-ASCII folder names
            // can be sent.
            ExecuteLockedSync("RENAME", ImapTools.ConvertToModUTF7(folder), ImapTools.ConvertToModUTF7(newFolderName));
        }

        public void SetMailboxCheckpoint() {
            RequestCheckpointSync();
        }

        /// <summary>
        /// CHECK needs a selected folder; the state is verified under the lock before the command
        /// is sent.
        /// </summary>
        private void RequestCheckpointSync() {
			Lock();
			
			try
			{
				CheckAuthenticated();

                if (_selectedFolder == null)
                {
                    throw new InvalidOperationException("No folder is selected.");
                }

                Execute("CHECK");
			}
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
			finally
			{
				Unlock();
			}
        }

        /// <summary>
        /// Records the start of the current wait. During an abort the old start is kept, so waiting
        /// for the abort does not restart the timeout.
        /// </summary>
        private void ResetTimeout() {
            if (!_aborting) {
                _timerStart = Environment.TickCount;
            }
        }

        /// <summary>
        /// With no set given, every message in the selected folder is searched and the envelope is
        /// fetched for each match.
        /// </summary>
        public ImapMessageCollection ListMessages(params ImapCriterion[] parameters) {
            return ListMessages(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, parameters);
        }

        public ImapMessageCollection ListMessages(ImapEnvelopeParts parts, params ImapCriterion[] parameters) {
            return ListMessages(ImapMessageIdCollection.InternalAll, parts, parameters);
        }

        /// <summary>
        /// The set and criteria array must be non-null and at least one part must be requested;
        /// null entries inside the array are allowed and skipped by SearchSync.
        /// </summary>
        public ImapMessageCollection ListMessages(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, params ImapCriterion[] parameters) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }

            if (parameters == null) {
                throw new ArgumentNullException("parameters");
            }

            if (parts == 0) {
                throw new ArgumentException("No parts specified.", "parts");
            }

            return SearchSync(messageSet, parts, parameters);
        }

        /// <summary>
        /// Searches with SEARCH or UID SEARCH, then builds the message list. When only the index or
        /// only the unique ID is requested, no FETCH is issued. For any other parts, the matching
        /// IDs are fetched in chunks and then FetchViews runs.
        /// </summary>
        private ImapMessageCollection SearchSync(ImapMessageIdCollection messageSet, ImapEnvelopeParts fields, ImapCriterion[] parameters) {
            ImapIdType messageIdType;

            // Requesting the UniqueId part anywhere in the flags makes the search return UIDs
            // instead of sequence numbers.
            if ((fields & ImapEnvelopeParts.UniqueId) == ImapEnvelopeParts.UniqueId) {
                messageIdType = ImapIdType.UniqueID;
            } else {
                messageIdType = ImapIdType.MessageInboxIndex;
            }

            ImapMessageCollection retval;

            Lock();

            try {
                CheckAuthenticated();

                // An empty set returns an empty collection at once, even when no folder is
                // selected.
                if (messageSet.Count == 0) {
                    retval = new ImapMessageCollection();
                    return retval;
                }

                if (_selectedFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }

                // Ensure the validity of the session is not broken during the operation.

                var uidValidity = (uint)_selectedFolder.UidValidity;

                // encoding starts true, and each criterion's CheckEncoding may set it to false
                // when its text needs the current encoding. A criterion the encoding cannot
                // represent throws instead.
                var encoding = true;
                var asciiOnly = true;
                for (var i = 0; i < parameters.Length; i++) {
                    if (parameters[i] != null) {
                        asciiOnly = false;

                        if (!parameters[i].CheckEncoding(_encoding, ref encoding)) {
                            throw new ArgumentException("The specified criteria contains characters that cannot be encoded using the current encoding.", "parameters");
                        }
                    }
                }

                var command = new ArrayList();
                // When every criterion is null the search matches all messages in the set.
                if (asciiOnly) {
                    command.Add("ALL");
                }

                // CHARSET is named only when some criterion needs the non-ASCII encoding. That
                // never happens together with ALL, because ALL is added only when every entry is
                // null and CheckEncoding never ran.
                if (!encoding) {
                    command.Add("CHARSET");
                    command.Add(_encoding.WebName.ToUpper(CultureInfo.InvariantCulture));
                }

                // A restricted set becomes part of the search key, prefixed with UID for unique-ID
                // sets. The current UIDVALIDITY is passed so the sequence is built for this folder
                // session.
                if (!messageSet.IsAll) {
                    if (messageSet.Type == ImapIdType.UniqueID) {
                        command.Add("UID");
                    }

                    command.Add(messageSet.GetSequence(uidValidity));
                }

                // The flag is true when the stored connect-time value equals const_2 and the
                // welcome banner contains the checked text. Each criterion receives it when adding
                // its search keys.
                var oldServer = _CproInitializeProcessResponseProcessResponseConnectSync == ImapResponseMsgType.const_2 && _welcome.IndexOf("The Microsoft Exchange") >= 0;
                for (var i = 0; i < parameters.Length; i++) {
                    if (parameters[i] != null) {
                        parameters[i].AddTo(command, oldServer);
                    }
                }

                ImapResponse response;
                if (messageIdType == ImapIdType.UniqueID) {
                    response = Execute("UID SEARCH", command.ToArray());
                } else {
                    response = Execute("SEARCH", command.ToArray());
                }

                var messages = new ImapMessageCollection();
                var localMessageSets = new ArrayList();
                var idSet = new ImapMessageIdCollection(messageIdType, uidValidity);

                var lines = response.GetLinesInternal();

                // Only untagged SEARCH lines carry results, as space-separated numbers, for
                // example "* SEARCH 2 5 9". Empty pieces from repeated spaces are skipped.
                foreach (var line in lines) {
                    if (line.Code != "SEARCH") continue;

                    var parameters2 = line.Parameters;
                    var ids = parameters2.Split(' ');

                    foreach (var values in ids) {
                        if (values.Length == 0) continue;

                        // A number that does not parse gives 0, and 0 is never a valid ID, so
                        // either case is a parse error.
                        var uid = ImapTools.ToUInt32(ImapNode.ToString(values, EncodingTools.ASCII), 0);
                        if (uid == 0) {
                            throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                        }

                        // The switch tests the exact flag value. Only a request for the index
                        // alone or the UID alone builds messages directly; any combination falls
                        // to default and is fetched later.
                        switch (fields) {
                            case ImapEnvelopeParts.MessageInboxIndex:
                                if (uid > int.MaxValue) {
                                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                                }

                                messages.Add(new ImapMessage((int)uid, fields));
                                break;
                            case ImapEnvelopeParts.UniqueId:
                                var message = new ImapMessage(0, fields);
                                message.CproStringObject("UID", ImapMessageIdCollection.BuildUniqueId(uidValidity, uid));
                                messages.Add(message);
                                break;
                            default:
                                idSet.AddInternal(uid);
                                // A chunk is closed once it exceeds 64 IDs, so each FETCH covers
                                // at most 65 messages. For 150 matches the chunks hold 65, 65 and
                                // 20.
                                if (idSet.Count > 64) // Fetch in chunks to avoid long server response delay
                                {
                                    idSet.Optimize();
                                    localMessageSets.Add(idSet);
                                    idSet = new ImapMessageIdCollection(messageIdType, uidValidity);
                                }
                                break;
                        }
                    }
                }

                // The last partial chunk is kept so trailing matches are fetched too.
                if (idSet.Count > 0) {
                    idSet.Optimize();
                    localMessageSets.Add(idSet);
                }

                switch (fields) {
                    case ImapEnvelopeParts.MessageInboxIndex:
                    case ImapEnvelopeParts.UniqueId:
                        messages.ApplyFields(fields);
                        return messages;
                }

                // Each chunk is fetched into the same collection with the UIDVALIDITY captured
                // before the search.
                foreach (ImapMessageIdCollection set in localMessageSets) {
                    FetchMessageList(messages, set, fields, uidValidity, true, null, -1L, null);
                }

                FetchViews(messages, fields);

                messages.ApplyFields(fields);
                retval = messages;
            }
            catch (Exception ex) {
                ProcessException(ex);
                throw;
            }
            finally {
                Unlock();
            }

            return retval;
        }

        /// <summary>
        /// STARTTLS must be accepted before the socket is upgraded. Capabilities are then requested
        /// again, because they are read fresh over the encrypted connection, and only afterwards is
        /// the session marked secured.
        /// </summary>
        private void SecureInternal(SslConfigBase parameters) {
            parameters = CopyParameters(parameters);

            Execute("STARTTLS");
            _socket.Upgrade(parameters);
            Capability(null);

            _secured = true;
        }

        private void SecureSync(SslConfigBase parameters) {
            Lock();

            try {
                CheckConnected();
                SecureInternal(parameters);
            }
            catch (Exception ex) {
                ProcessException(ex);
                throw;
            }
            finally {
                Unlock();
            }
        }

        public void Select(string folder) {
            Select(folder, false);
        }

        public void Select(string folder, bool readOnly) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }

            SelectFolderSync(folder, readOnly);
        }

        /// <summary>
        /// When enabled, STATUS (UNSEEN) is sent first to get the unseen count. The folder is then
        /// opened with SELECT, or EXAMINE for read-only access.
        /// </summary>
        private void SelectFolderSync(string folder, bool readOnly) {
			Lock();

			try
			{
			    CheckAuthenticated();

                var modifiedFolder = ImapTools.ConvertToModUTF7(folder);
                ImapResponse response;
                ImapResponseLine statusLine;

                if (!_settings.DisableStatusOnSelectFolder) {
                    var criteria = new StringBuilder("(UNSEEN)");
                    response = Execute("STATUS", modifiedFolder, criteria);
                    statusLine = response.FindFirstLine("STATUS", null);
                } else {
                    response = null;
                    statusLine = null;
                }

                // The previous selection is dropped before the new command is sent, so a failed
                // select leaves no folder selected.
                _selectedFolder = null;

                var readOnlyName = readOnly ? "EXAMINE" : "SELECT";
                // The value WriteCommand returns is the tag the reply is matched against.
                var commandText = WriteCommand(null, readOnlyName, modifiedFolder);
                var selectResponse = ReadImapResponse(readOnlyName, ImapResponseKind.Command, commandText, false);

                if (selectResponse.Code == ImapResponseCode.Ok) {
                    // The folder is read-only if the caller asked for it or the server reports
                    // READ-ONLY in an OK line, even for a plain SELECT.
                    readOnly |= selectResponse.FindFirstLine("OK", "READ-ONLY") != null;

                    _selectedFolder = new Folder(folder, readOnly, true);

                    if (statusLine != null && statusLine.Parameters != null) {
                        // The STATUS reply is parsed with its own response, which holds any
                        // literals its line refers to.
                        var node = ImapNode.Parse(statusLine.Parameters, response, _encoding);
                        _selectedFolder.UpdateUnseenCount(node);
                    }
                }

                // The new Folder already exists at this point. Untagged FLAGS, UIDVALIDITY,
                // UIDNEXT and similar lines from the select reply are therefore stored on it by
                // ProcessResponse.
                ProcessResponse(readOnlyName, selectResponse);
            }
			catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
			finally
			{
				Unlock();
			}
        }

        /// <summary>
        /// Sends a raw command without waiting for the reply; ReadResponseSync reads it later using
        /// the _command and _tag stored here.
        /// </summary>
        private void SendCommandSync(string command, object[] parameters) {
			Lock();

			try
			{
				CheckConnected();
				
				// For "UID", a leading string parameter becomes part of the command name. For
				// example, "UID" with "FETCH", "1:5" and "FLAGS" is sent as "UID FETCH" with the
				// other two values as parameters.
				var uidCommand = string.Compare(command, "UID", StringComparison.OrdinalIgnoreCase) == 0;
				var offset = 0;
                if (uidCommand && parameters.Length > 0 && parameters[0] is string) {
                    command = command + " " + parameters[0];
                    offset = 1;
                }

				// Error messages report positions in the caller's original array, hence index +
				// offset.
				var paramx = new object[parameters.Length - offset];
                for (int index = 0; index < paramx.Length; index++) {
                    var param = parameters[index + offset];
                    if (param == null) {
                        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                            "Parameter at index '{0}' is null.", index + offset), "parameters");
					}
					
					// Byte arrays pass through unchanged; strings are wrapped in StringBuilder.
					// Any other type is rejected before anything is written.
					if (param is byte[]) {
                        paramx[index] = param;
					} else if (param is string) {
						paramx[index] = new StringBuilder(param.ToString());
					} else {
						throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Unsupported parameters type '{0}' at index '{1}'.", param.GetType(), index + offset), "parameters");
					}
				}

				_command = WriteCommand(null, command, paramx);
				_tag = command.ToUpper(CultureInfo.InvariantCulture);
        	}
			catch (Exception ex)
        	{
        		ProcessException(ex);
        		throw;
        	}
        	finally
        	{
        		Unlock();
        	}
        }

        public void Flag(ImapMessageIdCollection messageSet, ImapFlagModifier action, ImapMessageFlags flags) {
            Flag(messageSet, action, flags, null);
        }

        public void Flag(int messageInboxIndex, ImapFlagModifier action, ImapMessageFlags flags) {
            Flag(ImapMessageIdCollection.Build(messageInboxIndex), action, flags, null);
        }

        public void Flag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags) {
            Flag(ImapMessageIdCollection.Build(uniqueId), action, flags, null);
        }

        public void Flag(ImapMessageIdCollection messageSet, ImapFlagModifier action, ImapMessageFlags flags, params string[] keywords) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }

            // Recent is checked by bit, so the call fails even when Recent is combined with other
            // flags.
            if ((flags & ImapMessageFlags.Recent) != 0) {
                throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
            }

            ImapTools.CheckKeywords(keywords);
            SetMessageFlagsSync(messageSet, action, flags, keywords);
        }

        public void Flag(int messageInboxIndex, ImapFlagModifier action, ImapMessageFlags flags, params string[] keywords) {
            Flag(ImapMessageIdCollection.Build(messageInboxIndex), action, flags, keywords);
        }

        public void Flag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags, params string[] keywords) {
            Flag(ImapMessageIdCollection.Build(uniqueId), action, flags, keywords);
        }

        private void SetMessageFlagsSync(ImapMessageIdCollection messageSet, ImapFlagModifier action, ImapMessageFlags flags, string[] keywords) {
            // An empty set returns without taking the lock or checking the session.
            if (messageSet.Count == 0) {
                return;
            }

            Lock();

            try {
                CheckAuthenticated();

                if (_selectedFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }

                var command = new StringBuilder("FLAGS");

                // Remove sends "-FLAGS" and Replace sends plain "FLAGS". Add and any other value
                // send "+FLAGS".
                switch (action) {
                    case ImapFlagModifier.Remove:
                        command.Insert(0, "-");
                        break;
                    case ImapFlagModifier.Replace:
                        break;
                    default:
                        command.Insert(0, "+");
                        break;
                }

                var parameters = ImapTools.ToStringBuilder(flags, keywords);

                // Ensure the validity of the session is not broken during the operation.

                var uidValidity = (uint)_selectedFolder.UidValidity;
                // The set is turned into its sequence text with the selected folder's current
                // UIDVALIDITY.
                var parameterSequence = messageSet.GetSequence(uidValidity);

                if (messageSet.Type == ImapIdType.UniqueID) {
                    Execute("UID STORE", parameterSequence, command, parameters);
                } else {
                    Execute("STORE", parameterSequence, command, parameters);
                }
            }
            catch (Exception ex) {
                ProcessException(ex);
                throw;
            }
            finally {
                Unlock();
            }
        }

        /// <summary>
        /// The factory is swapped under the session lock, so it cannot change while a locked
        /// operation is running.
        /// </summary>
        public void SetSocketFactory(ISocketFactory factory) {
            Lock();
            _factory = factory;
            Unlock();
        }

        /// <summary>
        /// Setting the current state again does nothing and raises no event. Disposed is final.
        /// Disconnected can move only to Connecting or Disposed. Any other state can move anywhere
        /// except back to Connecting.
        /// </summary>
        private void SetState(ImapState newState) {
            if (_state == newState) return;

            var oldState = _state;
            switch (_state) {
                case ImapState.Disposed:  throw new ObjectDisposedException("Imap");
                default:
                    if (newState == ImapState.Connecting) {
                        throw new InvalidOperationException("Already connected to the server.");
                    }
                    _state = newState;
                    RaiseStateChanged(oldState, newState);
                    break;

                case ImapState.Disconnected:
                    switch (newState) {
                        default:
                            throw new InvalidOperationException("Not connected to the server.");
                        case ImapState.Connecting:
                        case ImapState.Disposed:
                            _state = newState;
                            RaiseStateChanged(oldState, newState);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// The state field is written under _sync. A progress event with zero counts announces each
        /// change, carrying the expected total (0 when none).
        /// </summary>
        private void SetTransferState(MailMessage message, Stream stream, ImapTransferState newState, int bytesTotal) {
			if (_transferState == newState) return;
			
			lock (_sync)
			{
				_transferState = newState;
			}
			
			RaiseTransferProgress(message, stream, 0, 0, bytesTotal);
        }

        /// <summary>
        /// Tears down the connection: disposes the socket, clears the connected flag and ends any
        /// transfer. Unless the client is disposed, it also returns to Disconnected and
        /// reinitializes the session fields.
        /// </summary>
        private void Shutdown() {
            var socket = _socket;
            if (socket != null) {
                socket.Dispose();
            }

            _connected = false;
            SetTransferState(null, null, ImapTransferState.None, 0);

            if (_state != ImapState.Disposed) {
                SetState(ImapState.Disconnected);
                Initialize();
            }
        }

        public string UploadMessage(string folder, MimeMessage message) {
            return UploadMessage(folder, message, ImapMessageFlags.None, null);
        }

        public string UploadMessage(string folder, MailMessage message) {
            return UploadMessage(folder, message, ImapMessageFlags.None, null);
        }

        public string UploadMessage(string folder, Stream input) {
            return UploadMessage(folder, input, ImapMessageFlags.None, null);
        }

        public string UploadMessage(string folder, string path) {
            return UploadMessage(folder, path, ImapMessageFlags.None, null);
        }

        public string UploadMessage(string folder, MimeMessage message, ImapMessageFlags flags) {
            return UploadMessage(folder, message, flags, null);
        }

        public string UploadMessage(string folder, MailMessage message, ImapMessageFlags flags) {
            return UploadMessage(folder, message, flags, null);
        }

        public string UploadMessage(string folder, Stream input, ImapMessageFlags flags) {
            return UploadMessage(folder, input, flags, null);
        }

        public string UploadMessage(string folder, string path, ImapMessageFlags flags) {
            return UploadMessage(folder, path, flags, null);
        }

        /// <summary>
        /// Validates the target folder and message here. The flags and keywords are passed on to
        /// StoreMessageSync without checks in this overload.
        /// </summary>
        public string UploadMessage(string folder, MimeMessage message, ImapMessageFlags flags, params string[] keywords) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }

            if (message == null) {
                throw new ArgumentNullException("message");
            }

            return StoreMessageSync(folder, message, flags, keywords);
        }

        public string UploadMessage(string folder, MailMessage message, ImapMessageFlags flags, params string[] keywords) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0) {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }

            if (message == null) {
                throw new ArgumentNullException("message");
            }

            return StoreMessageSync(folder, message, flags, keywords);
        }
    }
}
