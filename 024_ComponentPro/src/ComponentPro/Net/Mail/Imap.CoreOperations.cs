/*
 * Implements the synchronous bodies behind the Imap client's operations: authentication, waiting
 * for mailbox changes, folder listing and selection, message fetch, search, flagging, copy,
 * expunge and upload, and sending a raw command and reading its reply. Most methods wrap their
 * work in BeginOperation and EndOperation, pass any exception to HandleException and rethrow it
 * unchanged. Commands go out through WriteCommand, WriteLine or SendCommandResponse, and replies
 * come back through ReadResponse, with ProcessResponse handling each reply. Message operations
 * need a currentFolder set by SelectFolderCore. Other shared state includes the authenticated
 * flag, the server's advertised authenticationMethods, the serverFeatures and _enabledFeatures
 * masks, and the pendingTag and pendingCommand pair that links SendCommandCore to
 * ReadResponseCore.
 */
using System;
using ComponentPro.Net.Mail.Headers;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Threading;

using ComponentPro;
using ComponentPro.Security;

namespace ComponentPro.Net.Mail
{
    public partial class Imap : Component, IAsyncOperationOwner
    {
        /// <summary>
        /// Runs the CRAM-MD5 exchange. It sends AUTHENTICATE CRAM-MD5 and decodes the base64
        /// challenge. It then keys HMAC-MD5 with the password bytes in the current encoding and
        /// answers with base64 of the user name, a space and the lowercase hex digest. The FIPS
        /// check comes first, so in FIPS-only mode it throws before anything is written to the
        /// server.
        /// </summary>
        private ImapResponse LoginCore(string userName, string password)
        {
                if (SecuritySettings.FipsAlgorithmsOnly)
                    throw new ImapException(
                       "CramMD5 not supported in FIPS-compliant mode.",
                       MailClientExceptionStatus.OperationFailure);
            const string
               command = "AUTHENTICATE";

            string
               tag = WriteCommand(null, command, "CRAM-MD5");
            // The first reply must be a continuation whose text is the base64 challenge. ProcessResponse
            // with a null command appears to reject anything else before the decode.
            ImapResponse
               response = ReadResponse(command, ImapResponseKind.Continuation, tag, false);
            ProcessResponse(null, response);
            byte[]
               challengeBytes = Convert.FromBase64String(response.Description);
            // The challenge bytes are turned into text with the current encoding and then back
            // into bytes with the same encoding before they are hashed.
            string
               challenge = encoding.GetString(challengeBytes, 0, challengeBytes.Length);
            HmacMd5
               hmac = new HmacMd5(encoding.GetBytes(password));
            byte[]
               hash = hmac.ComputeHash(encoding.GetBytes(challenge));
            // BitConverter gives upper-case byte pairs joined by dashes. A digest starting 0xAB,
            // 0x01 becomes "AB-01-..." and then "ab01...". The invariant culture keeps the
            // lowercasing independent of the thread culture.
            string
               hex = BitConverter.ToString(hash).Replace("-", "")
                  .ToLower(CultureInfo.InvariantCulture);
            // The reply is the user name, one space and the 32-character hex form of the 16-byte
            // MD5 digest, all sent as one base64 line.
            byte[]
               replyBytes = encoding.GetBytes(userName + " " + hex);
            string
               reply = Convert.ToBase64String(replyBytes, 0, replyBytes.Length);
            // The reply goes out as a bare line, not as a new tagged command, because it answers
            // the server's continuation for the same tag.
            WriteLine(reply);
            // Only the final response, read in ImapResponseKind.Tagged mode, is the tagged completion; the earlier
            // reads expect continuations.
            response = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
            ProcessResponse(command, response);
            return response;
        }

        /// <summary>
        /// Runs the AUTHENTICATE LOGIN exchange. After the first continuation prompt it sends the
        /// base64 of the user name, and after the second it sends the base64 of the password. Both
        /// are encoded with the current encoding, and the tagged completion is read last.
        /// </summary>
        private ImapResponse LoginPlainCore(string userName, string password)
        {
            const string
               command = "AUTHENTICATE";
            string
               tag = WriteCommand(null, command, "LOGIN");

            ImapResponse
               response = ReadResponse(command, ImapResponseKind.Continuation, tag, false);
            ProcessResponse(null, response);
            byte[]
               userNameBytes = encoding.GetBytes(userName);
            // The parameters are overwritten with their base64 forms. For example, user "bob" in
            // an ASCII-compatible encoding becomes "Ym9i".
            userName = Convert.ToBase64String(userNameBytes, 0, userNameBytes.Length);
            WriteLine(userName);

            response = ReadResponse(command, ImapResponseKind.Continuation, tag, false);
            ProcessResponse(null, response);
            byte[]
               passwordBytes = encoding.GetBytes(password);
            password = Convert.ToBase64String(passwordBytes, 0, passwordBytes.Length);
            // WriteLine also receives a string of asterisks as long as the encoded password. For
            // example, "secret" encodes to "c2VjcmV0" and is paired with eight asterisks.
            WriteLine(password, new String('*', password.Length));
            
            response = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
            ProcessResponse(command, response);
            return response;
        }

        /// <summary>
        /// Wraps a failure in an ImapException with OperationFailure status and keeps the given
        /// exception as its inner exception.
        /// </summary>
        private ImapException CreateException(string message, Exception innerException)
        {
            return new ImapException(message, innerException, MailClientExceptionStatus.OperationFailure);
        }

        /// <summary>
        /// Authenticates without credentials, so External is the only usable method. Auto becomes
        /// External when the server lists it. Any other explicit method is refused because it needs
        /// a user name and password. Both checks run before BeginOperation, so these errors bypass
        /// HandleException.
        /// </summary>
        private void AuthenticateCore(ImapAuthenticationMethod method)
        {
            if (method == ImapAuthenticationMethod.Auto)
            {
                if (Array.IndexOf(
                   authenticationMethods,
                   ImapAuthenticationMethod.External,
                   0,
                   authenticationMethods.Length) < 0)
                    throw new ImapException("The server advertises the " +
                        "supported authentication methods but it does not accept any of them. " +
                        "Consider using TLS/SSL connection.",
                        MailClientExceptionStatus.OperationFailure);
                method = ImapAuthenticationMethod.External;
            }
            else if (method != ImapAuthenticationMethod.External)
                throw new ImapException(
                   string.Format(
                      "You have to specify username and password for '{0}' authentication method.",
                      method),
                   MailClientExceptionStatus.OperationFailure);
            BeginOperation();
            try
            {
                CheckConnected();
                if (authenticated)
                    throw new InvalidOperationException(
                       "Already authenticated.");
                // For Auto this repeats the earlier check and always passes. For an explicit
                // External it is the first check against the server's advertised list.
                if (Array.IndexOf(authenticationMethods, method, 0, authenticationMethods.Length) < 0)
                    throw new ImapException(string.Format(
                       CultureInfo.InvariantCulture,
                       "The server does not support the authentication " +
                       "method '{0}'. Try using 'Auto' or use another " +
                       "method from the list returned by " +
                       "SupportedAuthenticationMethods.", method),
                      MailClientExceptionStatus.OperationFailure);
                // Hands off to the shared Authenticate with null user name, null password and a
                // null last argument.
                Authenticate(null, null, method, null);
            }
            catch (Exception ex)
            {
                // HandleException is given every failure before it is rethrown unchanged; the finally block
                // pairs EndOperation with the BeginOperation call above on every path.
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }
        
        /// <summary>
        /// Authenticates with credentials after checking the connection and that no login has
        /// happened yet. With Auto, the first advertised method in a fixed order is used: CramMD5,
        /// DigestMD5, Plain, Login, then ClearText. Only that one method is attempted, so if the
        /// server rejects it, the next method is not tried.
        /// </summary>
        private void AuthenticateCore(string userName, string password, ImapAuthenticationMethod method)
        {
            BeginOperation();
            try
            {
                CheckConnected();
                if (authenticated)
                    throw new InvalidOperationException(
                       "Already authenticated.");
                if (method == ImapAuthenticationMethod.Auto)
                {
                    // Both MD5-based methods are skipped when FIPS-only mode is on, so the choice
                    // then starts at Plain. For example, a server advertising DigestMD5 and Login
                    // under FIPS-only mode gets Login.
                    if (!SecuritySettings.FipsAlgorithmsOnly
                       && Array.IndexOf(
                          authenticationMethods,
                          ImapAuthenticationMethod.CramMD5,
                          0,
                          authenticationMethods.Length) >= 0)
                    {
                        Authenticate(userName, password, ImapAuthenticationMethod.CramMD5, null);
                    }
                    else if (!SecuritySettings.FipsAlgorithmsOnly
                       && Array.IndexOf(
                          authenticationMethods,
                          ImapAuthenticationMethod.DigestMD5,
                          0,
                          authenticationMethods.Length) >= 0)
                    {
                        Authenticate(userName, password, ImapAuthenticationMethod.DigestMD5, null);
                    }
                    // Ignore SaslPlain authentication for QQMail.
                    else if (Array.IndexOf(
                       authenticationMethods,
                       ImapAuthenticationMethod.Plain,
                       0,
                       authenticationMethods.Length) >= 0
                       && (greeting == null || greeting.IndexOf("QQMail") < 0))
                    {
                        // Plain is taken only when the greeting is null or lacks the marker string
                        // tested above. Otherwise the chain falls through to Login and then
                        // ClearText.
                        Authenticate(userName, password, ImapAuthenticationMethod.Plain, null);
                    }
                    else if (Array.IndexOf(
                       authenticationMethods,
                       ImapAuthenticationMethod.Login,
                       0,
                       authenticationMethods.Length) >= 0)
                    {
                        Authenticate(userName, password, ImapAuthenticationMethod.Login, null);
                    }
                    else if (Array.IndexOf(
                       authenticationMethods,
                       ImapAuthenticationMethod.ClearText,
                       0,
                       authenticationMethods.Length) >= 0)
                    {
                        Authenticate(userName, password, ImapAuthenticationMethod.ClearText, null);
                    }
                    else
                        throw new ImapException("The server advertises the " +
                            "supported authentication methods but it does not accept any of them. " +
                            "Consider using TLS/SSL connection.",
                            MailClientExceptionStatus.OperationFailure);
                }
                else
                {
                    // An explicit method must appear in authenticationMethods. Unlike the Auto
                    // path, this branch does not consult the FIPS setting.
                    if (Array.IndexOf(authenticationMethods, method, 0, authenticationMethods.Length) < 0)
                        throw new ImapException(string.Format(
                           CultureInfo.InvariantCulture,
                           "The server does not support the authentication " +
                           "method '{0}'. Try using 'Auto' or use another " +
                           "method from the list returned by " +
                           "SupportedAuthenticationMethods.", method),
                          MailClientExceptionStatus.OperationFailure);
                    Authenticate(userName, password, method, null);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for mailbox changes and returns whether updates were
        /// pending at any point where changed is computed. Below 10 ms it sends a single NOOP.
        /// Otherwise it polls with NOOP or, when IDLE is both advertised and enabled, holds an IDLE
        /// command open. Queued updates are raised as they arrive, and a stop request can end
        /// either kind of wait early.
        /// </summary>
        private bool IdleCore(int timeout)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (timeout < 10)
                {
                    SendCommandResponse("NOOP");
                    // With a tiny timeout the result reflects only what that one NOOP left
                    // pending, and the queued updates are not raised here.
                    return pendingUpdates.Count > 0;
                }
                bool
                   changed = false;
                // deadline is in the same millisecond units as Environment.TickCount. For example,
                // a tick count of 1000 and a timeout of 12000 give 13000.
                int
                   deadline = Environment.TickCount + timeout;

                // IDLE is used only when the feature is both in serverFeatures and in _enabledFeatures; otherwise the
                // server is polled with NOOP.
                if (((serverFeatures & _enabledFeatures) & ImapFeatures.Idle) == 0)
                {
                    do
                    {
                        SendCommandResponse("NOOP");
                        changed |= pendingUpdates.Count > 0;
                        // Updates are raised after every poll, not only when the wait ends.
                        RaiseQueuedUpdates();
                        lock (_lockObject)
                        {
                            // idleStopRequested is read under the _lockObject lock so a request from another thread
                            // to stop waiting is seen between polls.
                            if (idleStopRequested)
                                break;
                        }
                        // Each sleep lasts at most 5 seconds and is never negative. With 12000 ms
                        // left, the sleeps are 5000, 5000 and then 2000 ms, each preceded by a
                        // NOOP.
                        int
                           delay = Math.Max(0, Math.Min(5000, deadline - Environment.TickCount));
                        Thread.Sleep(delay);
                    }
                    while (Environment.TickCount < deadline);
                    // One last NOOP catches changes that arrived during the final sleep, unless
                    // the wait was cut short by idleStopRequested.
                    if (!idleStopRequested)
                    {
                        SendCommandResponse("NOOP");
                        changed |= pendingUpdates.Count > 0;
                        RaiseQueuedUpdates();
                    }
                }
                else
                {
                    // Before IDLE starts, a NOOP collects anything the server already has queued
                    // and those updates are raised. This step does not set changed.
                    SendCommandResponse("NOOP");
                    if (pendingUpdates.Count > 0)
                        RaiseQueuedUpdates();
                    const string
                       command = "IDLE";
                    string
                       tag = WriteCommand(null, command);
                    // The server must answer IDLE with a continuation before the client waits. The
                    // last argument is true for this read and for the polling reads, and false for
                    // the final tagged read.
                    ImapResponse
                       response = ReadResponse(command, ImapResponseKind.Continuation, tag, true);
                    ProcessResponse(command, response);
                    changed |= pendingUpdates.Count > 0;
                    RaiseQueuedUpdates();
                    while (Environment.TickCount < deadline)
                    {
                        lock (_lockObject)
                        {
                            if (idleStopRequested)
                            {
                                // idleActive is set before leaving the loop and is always reset in the
                                // finally block, so it is true only while IDLE is being ended on
                                // request.
                                idleActive = true;
                                break;
                            }
                        }
                        // The ImapResponseKind.Untagged mode seems to return null when nothing has arrived yet; the
                        // loop then sleeps 1 ms and checks the deadline and the stop flag again.
                        response = ReadResponse(command, ImapResponseKind.Untagged, tag, true);
                        if (response != null)
                        {
                            ProcessResponse(command, response);
                            changed |= pendingUpdates.Count > 0;
                            RaiseQueuedUpdates();
                        }
                        // The 1 ms sleep keeps the loop from spinning when nothing has arrived,
                        // and UpdateActivity is called on each pass.
                        Thread.Sleep(1);
                        UpdateActivity();
                    }
                    // DONE ends the IDLE, after which the tagged completion for the IDLE tag is
                    // read before the method returns.
                    WriteLine("DONE");
                    response = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
                    ProcessResponse(command, response);
                    changed |= pendingUpdates.Count > 0;
                    RaiseQueuedUpdates();
                }
                return changed;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                idleActive = false;
                EndOperation();
            }
        }

        /// <summary>
        /// Returns true without contacting the server for a null or empty name or a lone backslash
        /// or slash, the same names ListFoldersCore treats as the top level. Otherwise it asks
        /// ListFolder for that single name and reports whether a folder came back.
        /// </summary>
        private bool FolderExistsCore(string folderName)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (folderName == null
                   || folderName.Length == 0
                   || folderName == @"\" || folderName == "/")
                    return true;
                Folder
                   folder = ListFolder(folderName, false);
                if (folder == null)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Turns folderName into a LIST pattern, where % matches one level and * any depth. It then
        /// sends LSUB, XLIST or LIST and builds a FolderCollection from the matching untagged
        /// lines.
        /// </summary>
        private FolderCollection ListFoldersCore(string folderName, bool subscribedOnly, bool recursive)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                // Empty or root-like names list the top level with "%", or with "*" when
                // recursive.
                if (folderName == null || folderName.Length == 0
                   || folderName == @"\" || folderName == "/")
                    folderName = recursive ? "*" : "%";
                else if (folderName.IndexOfAny(s_wildcardChars) < 0)
                {
                    Folder
                       parent = ListFolder(folderName, true);
                    if (parent == null)
                        throw new ImapException("Folder not found.",
                           MailClientExceptionStatus.OperationFailure);
                    folderName = parent.Name;
                    if (parent.LevelsDelimiter.Length > 0
                       && !folderName.EndsWith(parent.LevelsDelimiter))
                        folderName += parent.LevelsDelimiter;
                    folderName += recursive ? '*' : '%';
                }
                else if (recursive)
                {
                    if (folderName.EndsWith("%"))
                        folderName = folderName.Substring(0, folderName.Length - 1) + '*';
                }
                else
                {
                    if (folderName.EndsWith("*"))
                        folderName = folderName.Substring(0, folderName.Length - 1) + '%';
                }

                string
                   command;
                // LSUB is used for subscribed-only listing. XLIST is used only when the feature is
                // both advertised by the server and enabled locally, the same test IDLE uses.
                if (subscribedOnly)
                    command = "LSUB";
                else if (((serverFeatures & _enabledFeatures) & ImapFeatures.Xlist) != 0)
                    command = "XLIST";
                else
                    command = "LIST";
                ImapResponse
                   response = SendCommandResponse(command, "", ImapUtil.EncodeFolderName(folderName));
                FolderCollection
                   folders = new FolderCollection();
                foreach (ImapResponseLine line in response.GetResponseLines())
                {
                    // Only lines whose code equals the command sent are parsed, so other untagged
                    // data in the reply is skipped. Each parsed folder is added through
                    // AddIfNotSame.
                    if (line.Code != command)
                        continue;
                    ImapList data = ImapList.Parse(line.Parameters, response, encoding);
                    Folder
                       folder = Folder.FromListResponse(data, null, Config);
                    folders.AddIfNotSame(folder);
                }
                return folders;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// With expunge, the CLOSE command is sent to the server. Without it, nothing is sent and
        /// only the local currentFolder is cleared. Either way, message operations fail with "No
        /// folder is selected." until a folder is selected again.
        /// </summary>
        private void CloseFolderCore(bool expunge)
        {
            BeginOperation();
            try
            {   
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                if (expunge)
                    SendCommandResponse("CLOSE");
                currentFolder = null;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Sends STATUS (UNSEEN) for the folder, then SELECT, or EXAMINE when readOnly is
        /// requested. On an OK reply it creates currentFolder and feeds it the parsed STATUS data.
        /// </summary>
        private void SelectFolderCore(string folderName, bool readOnly)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                // The same encoded name is used for both STATUS and SELECT, so the two commands
                // refer to the folder identically.
                string quotedName = ImapUtil.EncodeFolderName(folderName);
                StringBuilder
                   items = new StringBuilder("(UNSEEN)");
                ImapResponse
                   statusResponse = SendCommandResponse("STATUS", quotedName, items);
                // The STATUS line may be missing. The folder is then still selected, but without
                // the STATUS data.
                ImapResponseLine
                   statusLine = statusResponse.FindLine("STATUS", null);
                // currentFolder is cleared before SELECT is sent, so a failed select leaves no
                // folder selected, even if one was selected before.
                currentFolder = null;
                string
                   command = readOnly ? "EXAMINE" : "SELECT";
                string
                   tag = WriteCommand(null, command, quotedName);
                ImapResponse
                   selectResponse = ReadResponse(command, ImapResponseKind.Tagged, tag, false);
                if (selectResponse.Code == ImapResponseCode.Ok)
                {
                    // A server may open a folder read-only even for SELECT. A READ-ONLY code in an
                    // OK line then marks the folder read-only regardless of the argument.
                    readOnly |= selectResponse.FindLine("OK", "READ-ONLY") != null;
                    currentFolder = new Folder(folderName, readOnly, true);
                    if (statusLine != null && statusLine.Parameters != null)
                    {
                        ImapList
                           data = ImapList.Parse(statusLine.Parameters, statusResponse, encoding);
                        currentFolder.UpdateNewMessageCountFromStatus(data);
                    }
                }
                // Failure is reported only after the folder state has been updated, so currentFolder is
                // set only when the server answered OK.
                ProcessResponse(command, selectResponse);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Queries a folder with STATUS for message, recent, unseen, next-UID and UID-validity
        /// values and builds a Folder from the parsed line, without selecting the folder. It has no
        /// BeginOperation bracket of its own, and a missing STATUS line is reported with
        /// InvalidResponse status.
        /// </summary>
        private Folder GetFolderCore(string folderName)
        {
            StringBuilder
               items = new StringBuilder(
                  "(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
            ImapResponse
               response = SendCommandResponse("STATUS", ImapUtil.EncodeFolderName(folderName), items);
            ImapResponseLine
               statusLine = response.FindLine("STATUS", null);
            if (statusLine == null || statusLine.Parameters == null)
                throw new ImapException(string.Format(
                   CultureInfo.InvariantCulture,
                   "Missing expected '{0}' response.", "STATUS"),
                  MailClientExceptionStatus.InvalidResponse);
            ImapList
               data = ImapList.Parse(statusLine.Parameters, response, encoding);
            Folder
               folder = Folder.FromStatusResponse(folderName, data, Config);
            return folder;
        }

        /// <summary>
        /// Sends CHECK for the selected folder. It refuses to run when no folder is selected.
        /// </summary>
        private void PurgeCore()
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                SendCommandResponse("CHECK");
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Removes messages flagged as deleted from the selected folder. A null or all-messages set
        /// sends a plain EXPUNGE, and any other set sends UID EXPUNGE followed by the set.
        /// </summary>
        private void DeleteMessageCore(ImapMessageSet messageSet)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                if (messageSet == null || messageSet.IsAllMessages)
                    SendCommandResponse("EXPUNGE");
                else
                    SendCommandResponse("UID", "EXPUNGE", messageSet);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Checks the arguments before BeginOperation, then fetches the requested fields for the
        /// set from the selected folder into a new collection, followed by body texts. An empty
        /// set, or a folder that is still empty after a NOOP, yields an empty collection without
        /// any FETCH being sent.
        /// </summary>
        private ImapMessageCollection FetchMessagesCore(ImapMessageSet messageSet, int fields, bool peek, long offset, int length)
        {
            if (fields == 0)
                throw new ArgumentException(
                   "No fields specified.", "fields");
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            if (messageSet.Count == 0)
                return new ImapMessageCollection();
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                if (currentFolder.TotalMessages == 0)
                {
                    SendCommandResponse("NOOP");  // In case there was a new message notification but the complete set of information has not been received yet.
                    if (currentFolder.TotalMessages == 0)
                        return new ImapMessageCollection();
                }
                // The folder's UID validity is passed to FetchMessages along with the set.
                uint
                   uidValidity = (uint) currentFolder.UidValidity;
                string
                   range;
                // A partial range is written as "offset.length". Offset 100 with length 50 gives
                // "100.50", offset 5 with length -1 gives "5.2147483647", and offset 0 with length
                // 10 gives "0.10". A negative offset, or offset 0 with a negative length, means no
                // range.
                if (offset > 0
                   || (length >= 0
                       && offset >= 0))
                {
                    if (length >= 0)
                        range = string.Format(
                           CultureInfo.InvariantCulture, "{0}.{1}", offset, length);
                    else
                        range = string.Format(
                           CultureInfo.InvariantCulture, "{0}.{1}", offset, int.MaxValue);
                }
                else
                {
                    // Without a range both values are normalized to -1, which FetchMessages takes to mean
                    // the whole item.
                    offset = -1;
                    length = -1;
                    range = null;
                }
                ImapMessageCollection
                   messages = new ImapMessageCollection();
                // FetchMessages receives the numeric offset as well as the range string.
                // FetchBodyTexts then runs for the same fields.
                FetchMessages(messages, messageSet, fields, uidValidity, peek, range, offset);
                FetchBodyTexts(messages, fields);
                return messages;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Builds a SEARCH or UID SEARCH from the set and criteria, then parses the returned
        /// numbers. It either returns bare messages carrying only an index or a UID, or fetches the
        /// requested envelope parts for the matches in batches.
        /// </summary>
        private ImapMessageCollection SearchMessagesCore(ImapMessageSet messageSet, ImapEnvelopeParts parts, ImapCriterion[] criteria)
        {
            ImapMessageSetType
                sequenceType;
            // Replies are read as UIDs whenever parts includes UniqueId, even combined with other
            // parts. Otherwise they are sequence numbers.
            if ((parts & ImapEnvelopeParts.UniqueId) == ImapEnvelopeParts.UniqueId)
                sequenceType = ImapMessageSetType.UniqueIds;
            else
                sequenceType = ImapMessageSetType.SequenceNumbers;

            BeginOperation();
            try
            {
                CheckLoggedIn();
                // An empty set returns an empty result before the folder check.
                if (messageSet.Count == 0)
                    return new ImapMessageCollection();
                if (currentFolder == null)
                    throw new InvalidOperationException("No folder is selected.");
                uint
                    uidValidity = (uint)currentFolder.UidValidity;
                bool
                    asciiOnly = true,
                    noCriteria = true;
                for (int i = 0; i < criteria.Length; i++)
                {
                    if (criteria[i] != null)
                    {
                        noCriteria = false;
                        // Each criterion reports whether it stays ASCII. If any does not, the
                        // search states CHARSET using encoding's name, and it throws when encoding
                        // cannot encode the text.
                        if (!criteria[i].ApplyUtf8ValidationForHeader(encoding, ref asciiOnly))
                            throw new ArgumentException(
                               "The specified criteria contains characters that cannot be encoded " +
                               "using the current encoding.",
                               "parameters");
                    }
                }
                ArrayList
                    arguments = new ArrayList();
                // A search with only null criteria matches all messages in the set.
                if (noCriteria)
                    arguments.Add("ALL");
                if (!asciiOnly)
                {
                    arguments.Add("CHARSET");
                    // WebName is upper-cased with the invariant culture, so a UTF-8 encoding is
                    // named "UTF-8" in the command.
                    arguments.Add(encoding.WebName.ToUpper(CultureInfo.InvariantCulture));
                }
                // An all-messages set adds nothing, so the search covers the whole folder. Any
                // other set is sent, preceded by UID when it holds UIDs.
                if (!messageSet.IsAllMessages)
                {
                    if (messageSet.SetType == ImapMessageSetType.UniqueIds)
                        arguments.Add("UID");
                    arguments.Add(messageSet.BuildString(uidValidity));
                }
                // The flag is true when the greeting contains a fixed marker string, and each
                // criterion receives it when adding its search keys.
                bool
                        isExchange = greeting != null && greeting.IndexOf("The Microsoft Exchange") >= 0;
                for (int i = 0; i < criteria.Length; i++)
                {
                    if (criteria[i] != null)
                        criteria[i].ApplySearch(arguments, isExchange);
                }
                ImapResponse
                    response;
                if (sequenceType == ImapMessageSetType.UniqueIds)
                    response = SendCommandResponse("UID SEARCH", arguments.ToArray());
                else
                    response = SendCommandResponse("SEARCH", arguments.ToArray());
                ImapMessageCollection
                    messages = new ImapMessageCollection();
                ArrayList
                    sets = new ArrayList();
                ImapMessageSet
                    currentSet = new ImapMessageSet(sequenceType, uidValidity);
                foreach (ImapResponseLine line in response.GetResponseLines())
                {
                    if (line.Code != "SEARCH")
                        continue;
                    // The SEARCH line is split on single spaces and empty pieces from repeated
                    // spaces are skipped. A value that parses to 0 is rejected because message
                    // numbers start at 1.
                    string[]
                        values = line.Parameters.Split(new char[] { ' ' });
                    foreach (string value in values)
                    {
                        if (value.Length == 0)
                            continue;
                        uint
                            number = ImapUtil.GetUintValue(ImapList.ToText(value, ProtocolEncoding.Latin1), 0);
                        if (number == 0)
                            throw new ImapException("Unable to parse server response.",
                               MailClientExceptionStatus.ParsingError);
                        switch (parts)
                        {
                            // Only when parts is exactly MessageInboxIndex does each number become
                            // a message with that index. Values above int.MaxValue cannot be
                            // indexes and are rejected.
                            case ImapEnvelopeParts.MessageInboxIndex:
                                if (number > int.MaxValue)
                                    throw new ImapException("Unable to parse server response.",
                                       MailClientExceptionStatus.ParsingError);
                                var
                                    message = new ImapMessage((int) number, parts);
                                messages.Add(message);
                                break;
                            case ImapEnvelopeParts.UniqueId:
                                // Only when parts is exactly UniqueId does each match become a
                                // message with index 0 and a UID field built from uidValidity and
                                // the number.
                                message = new ImapMessage(0, parts);
                                message.SetField("UID", ImapMessageSet.MakeUniqueId(uidValidity, number), true);
                                messages.Add(message);
                                break;
                            default:
                                // For any other combination, numbers are gathered into sets that
                                // are closed once they exceed 64 ids. For example, 65 matches give
                                // one set, 130 give two, and 131 give three with one id in the
                                // last.
                                currentSet.AddId(number);
                                if (currentSet.Count > 64)
                                {
                                    currentSet.Normalize();
                                    sets.Add(currentSet);
                                    currentSet = new ImapMessageSet(sequenceType, uidValidity);
                                }
                                break;
                        }
                    }
                }
                // A remaining partial set is normalized and queued as well.
                if (currentSet.Count > 0)
                {
                    currentSet.Normalize();
                    sets.Add(currentSet);
                    currentSet = null;
                }
                // MessageInboxIndex alone and UniqueId alone return without any FETCH.
                // SupportedFields is called with parts on every return path.
                switch (parts)
                {
                    case ImapEnvelopeParts.MessageInboxIndex:
                    case ImapEnvelopeParts.UniqueId:
                        messages.SupportedFields(parts);
                        return messages;
                    default:
                        foreach (ImapMessageSet set in sets)
                            FetchMessages(messages, set, (int) parts, uidValidity, true, null, -1);
                        FetchBodyTexts(messages, (int) parts);
                        messages.SupportedFields(parts);
                        return messages;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Changes flags on a set with STORE or UID STORE. The item is "-FLAGS" for Remove, "FLAGS"
        /// for Replace and "+FLAGS" for any other modifier. The flags and keywords are formatted
        /// into one list, and an empty set returns before anything is sent.
        /// </summary>
        private void FlagMessageCore(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords)
        {
            if (messageSet.Count == 0)
                return;
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                StringBuilder
                   item = new StringBuilder("FLAGS");
                switch (modifier)
                {
                    case ImapFlagModifier.Remove:
                        item.Insert(0, "-");
                        break;
                    case ImapFlagModifier.Replace:
                        break;
                    default:
                        item.Insert(0, "+");
                        break;
                }
                StringBuilder
                   flagList = ImapUtil.FormatFlags(flags, keywords);
                uint
                   uidValidity = (uint) currentFolder.UidValidity;
                // The set is rendered using the selected folder's UID validity, as in search and
                // copy.
                StringBuilder
                   sequence = messageSet.BuildString(uidValidity);
                if (messageSet.SetType == ImapMessageSetType.UniqueIds)
                    SendCommandResponse("UID STORE", sequence, item, flagList);
                else
                    SendCommandResponse("STORE", sequence, item, flagList);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Copies a set to targetFolder with COPY or UID COPY. Without the UniqueIdPlus feature it
        /// returns null after the copy. With it, the COPYUID data of the OK line is parsed into the
        /// target UID validity and the matching source and target UID lists. An empty set returns
        /// null without sending a command.
        /// </summary>
        private ImapCopyMessageReference CopyMessageCore(ImapMessageSet messageSet, string targetFolder)
        {
            if (messageSet.Count == 0)
                return null;
            BeginOperation();
            try
            {
                CheckLoggedIn();
                if (currentFolder == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                uint
                   uidValidity = (uint) currentFolder.UidValidity;
                StringBuilder
                   sequence = messageSet.BuildString(uidValidity);
                ImapResponse
                   response;
                if (messageSet.SetType == ImapMessageSetType.UniqueIds)
                    response = SendCommandResponse("UID COPY", sequence, ImapUtil.EncodeFolderName(targetFolder));
                else
                    response = SendCommandResponse("COPY", sequence, ImapUtil.EncodeFolderName(targetFolder));
                if (((serverFeatures & _enabledFeatures) & ImapFeatures.UniqueIdPlus) == 0)
                    return null;
                ImapResponseLine
                   copyLine = response.FindLine("OK", "COPYUID");
                if (copyLine == null || copyLine.Parameters == null)
                    throw new ImapException(string.Format(
                       CultureInfo.InvariantCulture,
                       "Missing expected '{0}' response.", "COPYUID"),
                      MailClientExceptionStatus.InvalidResponse);
                ImapList
                   data = ImapList.Parse(copyLine.Parameters, response, encoding);
                if (data.Count < 2)
                    throw new ImapException("Unable to parse server response.",
                       MailClientExceptionStatus.ParsingError);
                // The COPYUID data holds the target's UID validity, then the source UIDs, then the
                // target UIDs, in that order.
                uint
                   targetUidValidity = ImapUtil.GetUintValue(data.GetString(0), 0);
                string
                   sourceUids = data.GetString(1);
                string
                   targetUids = data.GetString(2);
                uint[]
                   sourceUidList = ImapUtil.ParseUidList(sourceUids);
                uint[]
                   targetUidList = ImapUtil.ParseUidList(targetUids);
                return new ImapCopyMessageReference(uidValidity, targetUidValidity, sourceUidList, targetUidList);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Appends a clone of the given message, so AppendMessage works on a copy rather than the
        /// caller's object.
        /// </summary>
        private string UploadMessageCore(string folderName, MimeMessage message, ImapMessageFlags flags, string[] keywords)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                return AppendMessage(folderName, (MimeMessage
                    )message.Clone(), flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Appends the MIME form returned by GetMimeMessage.
        /// </summary>
        private string UploadMessageCore(string folderName, MailMessage message, ImapMessageFlags flags, string[] keywords)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                return AppendMessage(folderName, message.GetMimeMessage(), flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Builds a simple message before BeginOperation. From, To and Subject are set only when
        /// non-empty, Date is the local time now, and a new message identifier is added. A null
        /// body becomes empty text, and the message is then appended.
        /// </summary>
        private string UploadMessageCore(string folderName, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords)
        {
            MimeMessage message = new MimeMessage();
            if (from != null && from.Length > 0)
                message.Headers.Add(new Header("From", from));
            if (to != null && to.Length > 0)
                message.Headers.Add(new Header("To", to));
            message.Date = new MailDateTime(DateTime.Now);
            message.MessageId = new MessageIdentifier();
            if (subject != null && subject.Length > 0)
                message.Subject = subject;
            if (body == null)
                body = "";
            message.SetBodyText(body);
            BeginOperation();
            try
            {
                CheckLoggedIn();
                return AppendMessage(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Loads the whole stream as a MIME message and appends it to the folder.
        /// </summary>
        private string UploadMessageCore(string folderName, Stream stream, ImapMessageFlags flags, string[] keywords)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                MimeMessage
                   message = new MimeMessage();
                // Options is set before loading so the stream or file is read in that mode.
                message.Options = MimeOptions.LoadFull;
                message.Load(stream);
                return AppendMessage(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Works like the stream overload but loads the message from fileName, with LoadFull again
        /// set before Load.
        /// </summary>
        private string UploadMessageCore(string folderName, string fileName, ImapMessageFlags flags, string[] keywords)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                MimeMessage
                   message = new MimeMessage();
                message.Options = MimeOptions.LoadFull;
                message.Load(fileName);
                return AppendMessage(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Passes the stream and the given date straight to AppendMessage without parsing the
        /// stream as MIME here.
        /// </summary>
        private string UploadMessageWithDateCore(string folderName, Stream stream, ImapMessageFlags flags, MailDateTime date, string[] keywords)
        {
            BeginOperation();
            try
            {
                CheckLoggedIn();
                return AppendMessage(folderName, stream, flags, date, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Sends an arbitrary command and stores its tag for ReadResponseCore. Strings are wrapped
        /// in StringBuilder and byte arrays are passed as they are. A null or any other argument
        /// type is refused, and the error reports its original index.
        /// </summary>
        private void SendCommandCore(string command, object[] parameters)
        {
            BeginOperation();
            try
            {
                CheckConnected();
                // The UID test ignores case, so "uid" and "UID" both qualify.
                bool
                   isUid = string.Compare(
                      command, "UID", true, CultureInfo.InvariantCulture) == 0;
                int
                   start = 0;
                // For a UID command, a leading string argument joins the command name. For
                // example, "uid" with "FETCH", "1:*", "(FLAGS)" becomes command "uid FETCH" with
                // two arguments, and pendingCommand becomes "UID FETCH".
                if (isUid && parameters.Length > 0 && parameters[0] is string)
                {
                    command += " " + parameters[0];
                    start = 1;
                }
                // arguments holds only what follows the consumed subcommand, so its length is
                // parameters.Length minus start.
                object[]
                   arguments = new object[parameters.Length - start];
                for (int i = 0; i < arguments.Length; i++)
                {
                    object parameter = parameters[i + start];
                    if (parameter == null)
                        throw new ArgumentException(string.Format(
                           CultureInfo.InvariantCulture,
                           "Parameter at index '{0}' is null.", i + start),
                          "parameters");
                    else if (parameter is byte[])
                        arguments[i] = parameter;
                    else if (parameter is string)
                        arguments[i] = new StringBuilder(parameter.ToString());
                    else
                        throw new ArgumentException(string.Format(
                           CultureInfo.InvariantCulture,
                           "Unsupported parameters type '{0}' at index '{1}'.",
                           parameter.GetType().ToString(), i + start),
                          "parameters");
                }
                // The tag and the uppercased command are kept so ReadResponseCore can read the reply later;
                // this send and that read must be paired one to one.
                pendingTag = WriteCommand(null, command, arguments);
                pendingCommand = command.ToUpper(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Reads the tagged reply for the command last sent by SendCommandCore. The finally block
        /// clears pendingCommand and pendingTag even when the read or its processing fails.
        /// </summary>
        private ImapResponse ReadResponseCore()
        {
            BeginOperation();
            try
            {
                CheckConnected();
                ImapResponse
                   response = ReadResponse(
                      pendingCommand, ImapResponseKind.Tagged, pendingTag, false);
                // The false argument appears to stop ProcessResponse from throwing on a NO or BAD reply, so
                // raw commands return the server's answer as it is.
                ProcessResponse(pendingCommand, response, false);
                return response;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                pendingCommand = null;
                pendingTag = null;
                EndOperation();
            }
        }

        /// <summary>
        /// Fetches one message by sequence number through FetchMessagesCore and returns one raw
        /// buffer. It throws when the message is not in the result.
        /// </summary>
        private byte[] FetchMessageData(int sequenceNumber, int fields, long offset, int length)
        {
            ImapMessageSet
               messageSet = ImapMessageSet.FromSingle(sequenceNumber);
            ImapMessageCollection
               messages = FetchMessagesCore(messageSet, fields, false, offset, length);
            ImapMessage
               message = messages.Find(sequenceNumber);
            if (message == null)
                throw new ImapException("Message not found.",
                   MailClientExceptionStatus.OperationFailure);
            byte[]
               data;
            // The fields value chooses which buffer holds the result: RawHeaders for FlagBit28, RawBody for
            // anything else. An empty fetch throws rather than returning null.
            if (fields == FlagBit28)
                data = message.RawHeaders;
            else
                data = message.RawBody;
            if (data == null)
                throw new ImapException("No message data found in response.",
                   MailClientExceptionStatus.OperationFailure);
            return data;
        }

        /// <summary>
        /// The UID counterpart of the overload above: it builds a one-message set from uid and
        /// looks up the result by that uid.
        /// </summary>
        private byte[] FetchMessageData(string uid, int fields, long offset, int length)
        {
            ImapMessageSet
               messageSet = ImapMessageSet.FromSingle(uid);
            ImapMessageCollection
               messages = FetchMessagesCore(messageSet, fields, false, offset, length);
            ImapMessage
               message = messages.Find(uid);
            if (message == null)
                throw new ImapException("Message not found.",
                   MailClientExceptionStatus.OperationFailure);
            byte[]
               data;
            if (fields == FlagBit28)
                data = message.RawHeaders;
            else
                data = message.RawBody;
            if (data == null)
                throw new ImapException("No message data found in response.",
                   MailClientExceptionStatus.OperationFailure);
            return data;
        }
    }
}
