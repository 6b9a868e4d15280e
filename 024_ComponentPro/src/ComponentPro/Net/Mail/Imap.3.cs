using System;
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
    public partial class Imap : Component, c_SU
    {
        private ImapResponse c_TQG(string userName, string password)
        {
                // CRAM-MD5 is built on HMAC-MD5, which FIPS mode forbids, so the method is refused
                // before anything is sent to the server.
                if (SecuritySettings.FipsAlgorithmsOnly)
                    throw new ImapException(
                       "CramMD5 not supported in FIPS-compliant mode.",
                       MailClientExceptionStatus.OperationFailure);
            const string
               command = "AUTHENTICATE";

            string
               tag = c_GUE(null, command, "CRAM-MD5");
            // The first reply must be a continuation whose text is the base64 challenge. c_ZCF
            // with a null command appears to reject anything else before the decode.
            ImapResponse
               response = c_HNG(command, c_EV.B, tag, false);
            c_ZCF(null, response);
            byte[]
               challengeBytes = Convert.FromBase64String(response.Description);
            string
               challenge = c_M9B.GetString(challengeBytes, 0, challengeBytes.Length);
            // The HMAC key is the password and the message is the decoded challenge. The reply is
            // "user hexdigest" with the digest in lowercase hex, then base64-encoded.
            c_KV
               hmac = new c_KV(c_M9B.GetBytes(password));
            byte[]
               hash = hmac.c_AJB(c_M9B.GetBytes(challenge));
            // BitConverter gives "AB-CD-..."; the dashes are removed and the text is lowered, so
            // {0xAB,0xCD} becomes "abcd".
            string
               hex = BitConverter.ToString(hash).Replace("-", "")
                  .ToLower(CultureInfo.InvariantCulture);
            byte[]
               replyBytes = c_M9B.GetBytes(userName + " " + hex);
            string
               reply = Convert.ToBase64String(replyBytes, 0, replyBytes.Length);
            c_UNG(reply);
            // Only the final response, read in c_EV.A mode, is the tagged completion; the earlier
            // reads expect continuations.
            response = c_HNG(command, c_EV.A, tag, false);
            c_ZCF(command, response);
            return response;
        }

        private ImapResponse c_RQG(string userName, string password)
        {
            const string
               command = "AUTHENTICATE";
            string
               tag = c_GUE(null, command, "LOGIN");

            // In AUTHENTICATE LOGIN the server sends two continuations, one before the user name
            // and one before the password, each answered with a base64 line.
            ImapResponse
               response = c_HNG(command, c_EV.B, tag, false);
            c_ZCF(null, response);
            byte[]
               userNameBytes = c_M9B.GetBytes(userName);
            userName = Convert.ToBase64String(userNameBytes, 0, userNameBytes.Length);
            c_UNG(userName);

            response = c_HNG(command, c_EV.B, tag, false);
            c_ZCF(null, response);
            byte[]
               passwordBytes = c_M9B.GetBytes(password);
            password = Convert.ToBase64String(passwordBytes, 0, passwordBytes.Length);
            // The second argument seems to be what is logged in place of the encoded password: one
            // '*' per base64 character.
            c_UNG(password, new String('*', password.Length));
            
            response = c_HNG(command, c_EV.A, tag, false);
            c_ZCF(command, response);
            return response;
        }

        private ImapException c_KRG(string message, Exception innerException)
        {
            return new ImapException(message, innerException, MailClientExceptionStatus.OperationFailure);
        }

        private void c_MRG(ImapAuthenticationMethod method)
        {
            // With no credentials, only EXTERNAL can work. Auto resolves to it only when the
            // server lists it, and any other explicit method is rejected.
            if (method == ImapAuthenticationMethod.Auto)
            {
                if (Array.IndexOf(
                   c_PLG,
                   ImapAuthenticationMethod.External,
                   0,
                   c_PLG.Length) < 0)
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
            c_SSE();
            try
            {
                c_ZSE();
                // Authentication is allowed once per session; a second call throws instead of
                // sending another AUTHENTICATE.
                if (c_S9B)
                    throw new InvalidOperationException(
                       "Already authenticated.");
                if (Array.IndexOf(c_PLG, method, 0, c_PLG.Length) < 0)
                    throw new ImapException(string.Format(
                       CultureInfo.InvariantCulture,
                       "The server does not support the authentication " +
                       "method '{0}'. Try using 'Auto' or use another " +
                       "method from the list returned by " +
                       "SupportedAuthenticationMethods.", method),
                      MailClientExceptionStatus.OperationFailure);
                c_OQG(null, null, method, null);
            }
            catch (Exception ex)
            {
                // c_JHA is given every failure before it is rethrown unchanged; the finally block
                // pairs c_TSE with the c_SSE call above on every path.
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }
        
        private void c_MRG(string userName, string password, ImapAuthenticationMethod method)
        {
            c_SSE();
            try
            {
                c_ZSE();
                if (c_S9B)
                    throw new InvalidOperationException(
                       "Already authenticated.");
                // Auto tries the advertised methods in a fixed order of preference: CRAM-MD5, then
                // DIGEST-MD5, then PLAIN, then LOGIN, then cleartext. The MD5-based ones are
                // skipped in FIPS mode.
                if (method == ImapAuthenticationMethod.Auto)
                {
                    if (!SecuritySettings.FipsAlgorithmsOnly
                       && Array.IndexOf(
                          c_PLG,
                          ImapAuthenticationMethod.SaslCramMD5,
                          0,
                          c_PLG.Length) >= 0)
                    {
                        c_OQG(userName, password, ImapAuthenticationMethod.SaslCramMD5, null);
                    }
                    else if (!SecuritySettings.FipsAlgorithmsOnly
                       && Array.IndexOf(
                          c_PLG,
                          ImapAuthenticationMethod.SaslDigestMD5,
                          0,
                          c_PLG.Length) >= 0)
                    {
                        c_OQG(userName, password, ImapAuthenticationMethod.SaslDigestMD5, null);
                    }
                    // Ignore SaslPlain authentication for QQMail.
                    else if (Array.IndexOf(
                       c_PLG,
                       ImapAuthenticationMethod.SaslPlain,
                       0,
                       c_PLG.Length) >= 0
                       && (c_BAC == null || c_BAC.IndexOf("QQMail") < 0))
                    {
                        c_OQG(userName, password, ImapAuthenticationMethod.SaslPlain, null);
                    }
                    else if (Array.IndexOf(
                       c_PLG,
                       ImapAuthenticationMethod.SaslLogin,
                       0,
                       c_PLG.Length) >= 0)
                    {
                        c_OQG(userName, password, ImapAuthenticationMethod.SaslLogin, null);
                    }
                    else if (Array.IndexOf(
                       c_PLG,
                       ImapAuthenticationMethod.ClearText,
                       0,
                       c_PLG.Length) >= 0)
                    {
                        c_OQG(userName, password, ImapAuthenticationMethod.ClearText, null);
                    }
                    else
                        throw new ImapException("The server advertises the " +
                            "supported authentication methods but it does not accept any of them. " +
                            "Consider using TLS/SSL connection.",
                            MailClientExceptionStatus.OperationFailure);
                }
                else
                {
                    if (Array.IndexOf(c_PLG, method, 0, c_PLG.Length) < 0)
                        throw new ImapException(string.Format(
                           CultureInfo.InvariantCulture,
                           "The server does not support the authentication " +
                           "method '{0}'. Try using 'Auto' or use another " +
                           "method from the list returned by " +
                           "SupportedAuthenticationMethods.", method),
                          MailClientExceptionStatus.OperationFailure);
                    c_OQG(userName, password, method, null);
                }
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private bool c_PRG(int timeout)
        {
            c_SSE();
            try
            {
                c_LLG();
                // Timeouts under 10 ms skip waiting entirely: a single NOOP is sent and the result
                // is whether it left any pending notices.
                if (timeout < 10)
                {
                    c_GNG("NOOP");
                    return c_ULG.Count > 0;
                }
                bool
                   changed = false;
                // Environment.TickCount is a signed int that wraps, so a deadline computed near
                // int.MaxValue can come out negative and end the loops at once.
                int
                   deadline = Environment.TickCount + timeout;

                // IDLE is used only when the feature is both in c_RLG and in c_TNG; otherwise the
                // server is polled with NOOP.
                if (((c_RLG & c_TNG) & ImapFeatures.Idle) == 0)
                {
                    // The polling loop sleeps at most 5000 ms per round and never past the
                    // deadline. Example: with 12000 ms left it sleeps 5000, 5000, then 2000.
                    do
                    {
                        c_GNG("NOOP");
                        changed |= c_ULG.Count > 0;
                        c_GLG();
                        lock (c_ZAB)
                        {
                            // c_HLG is read under the c_ZAB lock so a request from another thread
                            // to stop waiting is seen between polls.
                            if (c_HLG)
                                break;
                        }
                        int
                           delay = Math.Max(0, Math.Min(5000, deadline - Environment.TickCount));
                        Thread.Sleep(delay);
                    }
                    while (Environment.TickCount < deadline);
                    // One last NOOP catches changes that arrived during the final sleep, unless
                    // the wait was cut short by c_HLG.
                    if (!c_HLG)
                    {
                        c_GNG("NOOP");
                        changed |= c_ULG.Count > 0;
                        c_GLG();
                    }
                }
                else
                {
                    // The NOOP before IDLE collects notices already queued, so changed reflects
                    // only what arrives during this wait.
                    c_GNG("NOOP");
                    if (c_ULG.Count > 0)
                        c_GLG();
                    const string
                       command = "IDLE";
                    string
                       tag = c_GUE(null, command);
                    // The IDLE command gets a continuation response first; only after it does the
                    // server stream untagged notices.
                    ImapResponse
                       response = c_HNG(command, c_EV.B, tag, true);
                    c_ZCF(command, response);
                    changed |= c_ULG.Count > 0;
                    c_GLG();
                    while (Environment.TickCount < deadline)
                    {
                        lock (c_ZAB)
                        {
                            if (c_HLG)
                            {
                                // c_OLG is set before leaving the loop and is always reset in the
                                // finally block, so it is true only while IDLE is being ended on
                                // request.
                                c_OLG = true;
                                break;
                            }
                        }
                        // The c_EV.C mode seems to return null when nothing has arrived yet; the
                        // loop then sleeps 1 ms and checks the deadline and the stop flag again.
                        response = c_HNG(command, c_EV.C, tag, true);
                        if (response != null)
                        {
                            c_ZCF(command, response);
                            changed |= c_ULG.Count > 0;
                            c_GLG();
                        }
                        Thread.Sleep(1);
                        c_UBC();
                    }
                    // DONE ends IDLE and must come before the tagged completion is read. Without
                    // it the server stays idle and the next read blocks.
                    c_UNG("DONE");
                    response = c_HNG(command, c_EV.A, tag, false);
                    c_ZCF(command, response);
                    changed |= c_ULG.Count > 0;
                    c_GLG();
                }
                return changed;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_OLG = false;
                c_TSE();
            }
        }

        private bool c_QRG(string folderName)
        {
            c_SSE();
            try
            {
                c_LLG();
                // An empty name or a lone separator means the root, which always counts as
                // existing without a round trip.
                if (folderName == null
                   || folderName.Length == 0
                   || folderName == @"\" || folderName == "/")
                    return true;
                Folder
                   folder = c_TOG(folderName, false);
                if (folder == null)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private FolderCollection c_RRG(string folderName, bool subscribedOnly, bool recursive)
        {
            c_SSE();
            try
            {
                c_LLG();
                // The root maps to the IMAP wildcard for the whole tree: "*" if recursive, "%" for
                // one level only.
                if (folderName == null || folderName.Length == 0
                   || folderName == @"\" || folderName == "/")
                    folderName = recursive ? "*" : "%";
                else if (folderName.IndexOfAny(c_TRG) < 0)
                {
                    Folder
                       parent = c_TOG(folderName, true);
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
                    // A name that already holds a wildcard keeps its pattern, but a trailing
                    // wildcard is switched to match the recursive flag.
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
                // LSUB wins over XLIST for subscribed folders; XLIST is used only when both
                // feature masks allow it.
                if (subscribedOnly)
                    command = "LSUB";
                else if (((c_RLG & c_TNG) & ImapFeatures.XList) != 0)
                    command = "XLIST";
                else
                    command = "LIST";
                ImapResponse
                   response = c_GNG(command, "", c_JV.c_UOG(folderName));
                FolderCollection
                   folders = new FolderCollection();
                foreach (ImapResponseLine line in response.c_XLG())
                {
                    // Only untagged lines whose code matches the command sent are folders; other
                    // untagged data in the response is skipped.
                    if (line.Code != command)
                        continue;
                    c_GV data = c_GV.c_AMB(line.Parameters, response, c_M9B);
                    Folder
                       folder = Folder.c_OMG(data, command);
                    folders.c_SBA(folder);
                }
                return folders;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private void c_VRG(bool expunge)
        {
            c_SSE();
            try
            {   
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                // CLOSE both expunges and deselects on the server. Without expunge the folder is
                // only forgotten locally and stays selected on the server.
                if (expunge)
                    c_GNG("CLOSE");
                c_TLG = null;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private void c_XRG(string folderName, bool readOnly)
        {
            c_SSE();
            try
            {
                c_LLG();
                string quotedName = c_JV.c_UOG(folderName);
                StringBuilder
                   items = new StringBuilder("(UNSEEN)");
                // STATUS is sent before SELECT because it yields the unseen count, which SELECT
                // does not report. Some servers reject STATUS on the folder that is already
                // selected.
                ImapResponse
                   statusResponse = c_GNG("STATUS", quotedName, items);
                ImapResponseLine
                   statusLine = statusResponse.c_LOG("STATUS", null);
                // The selection is cleared before SELECT, so a failed SELECT leaves no folder
                // selected, which matches the server's state.
                c_TLG = null;
                string
                   command = readOnly ? "EXAMINE" : "SELECT";
                string
                   tag = c_GUE(null, command, quotedName);
                ImapResponse
                   selectResponse = c_HNG(command, c_EV.A, tag, false);
                if (selectResponse.Code == ImapResponseCode.Ok)
                {
                    // A server may grant read-only access even to SELECT; the READ-ONLY response
                    // code makes the folder read-only in that case.
                    readOnly |= selectResponse.c_LOG("OK", "READ-ONLY") != null;
                    c_TLG = new Folder(folderName, readOnly, true);
                    if (statusLine != null && statusLine.Parameters != null)
                    {
                        c_GV
                           data = c_GV.c_AMB(statusLine.Parameters, statusResponse, c_M9B);
                        c_TLG.c_ALG(data);
                    }
                }
                // Failure is reported only after the folder state has been updated, so c_TLG is
                // set only when the server answered OK.
                c_ZCF(command, selectResponse);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private Folder c_BSG(string folderName)
        {
            StringBuilder
               items = new StringBuilder(
                  "(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
            ImapResponse
               response = c_FNG("STATUS", c_JV.c_UOG(folderName), items);
            ImapResponseLine
               statusLine = response.c_LOG("STATUS", null);
            if (statusLine == null || statusLine.Parameters == null)
                throw new ImapException(string.Format(
                   CultureInfo.InvariantCulture,
                   "Missing expected '{0}' response.", "STATUS"),
                  MailClientExceptionStatus.InvalidResponse);
            c_GV
               data = c_GV.c_AMB(statusLine.Parameters, response, c_M9B);
            Folder
               folder = Folder.c_WMG(folderName, data);
            return folder;
        }

        private void c_CSG()
        {
            c_SSE();
            try
            {
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                c_GNG("CHECK");
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private void c_DSG(ImapMessageSet messageSet)
        {
            c_SSE();
            try
            {
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                // A null or empty-flagged set expunges every message marked deleted. Otherwise UID
                // EXPUNGE limits removal to the given set.
                if (messageSet == null || messageSet.c_ESG)
                    c_GNG("EXPUNGE");
                else
                    c_GNG("UID", "EXPUNGE", messageSet);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private ImapMessageCollection c_FSG(ImapMessageSet messageSet, int fields, bool peek, long offset, int length)
        {
            if (fields == 0)
                throw new ArgumentException(
                   "No fields specified.", "fields");
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");
            // An empty set returns an empty collection with no round trip; the argument checks
            // above still run first.
            if (messageSet.Count == 0)
                return new ImapMessageCollection();
            c_SSE();
            try
            {
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                if (c_TLG.TotalMessages == 0)
                {
                    c_GNG("NOOP");  // In case there was a new message notification but the complete set of information has not been received yet.
                    if (c_TLG.TotalMessages == 0)
                        return new ImapMessageCollection();
                }
                uint
                   uidValidity = (uint) c_TLG.UidValidity;
                string
                   range;
                // A partial range is built only when offset > 0, or when a non-negative length
                // comes with a non-negative offset. A negative length means "to the end", written
                // as int.MaxValue. Example: offset 100, length -1 gives "100.2147483647".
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
                    // Without a range both values are normalized to -1, which c_EPG takes to mean
                    // the whole item.
                    offset = -1;
                    length = -1;
                    range = null;
                }
                ImapMessageCollection
                   messages = new ImapMessageCollection();
                c_EPG(messages, messageSet, fields, uidValidity, peek, range, offset);
                c_KPG(messages, fields);
                return messages;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private ImapMessageCollection c_DBA(ImapMessageSet messageSet, ImapEnvelopeParts parts, ImapCriterion[] criteria)
        {
            c_CV
                sequenceType;
            // A UniqueId request makes the search return UIDs; any other parts use sequence
            // numbers.
            if ((parts & ImapEnvelopeParts.UniqueId) == ImapEnvelopeParts.UniqueId)
                sequenceType = c_CV.C;
            else
                sequenceType = c_CV.B;

            c_SSE();
            try
            {
                c_LLG();
                if (messageSet.Count == 0)
                    return new ImapMessageCollection();
                if (c_TLG == null)
                    throw new InvalidOperationException("No folder is selected.");
                uint
                    uidValidity = (uint)c_TLG.UidValidity;
                bool
                    asciiOnly = true,
                    noCriteria = true;
                for (int i = 0; i < criteria.Length; i++)
                {
                    if (criteria[i] != null)
                    {
                        noCriteria = false;
                        // Each criterion reports whether it stays ASCII. If any does not, the
                        // search states CHARSET using c_M9B's name, and it throws when c_M9B
                        // cannot encode the text.
                        if (!criteria[i].c_KSG(c_M9B, ref asciiOnly))
                            throw new ArgumentException(
                               "The specified criteria contains characters that cannot be encoded " +
                               "using the current encoding.",
                               "parameters");
                    }
                }
                // A search with only null criteria returns nothing rather than sending an empty
                // SEARCH.
                if (noCriteria)
                    return new ImapMessageCollection();
                ArrayList
                    arguments = new ArrayList();
                if (!asciiOnly)
                {
                    arguments.Add("CHARSET");
                    arguments.Add(c_M9B.WebName.ToUpper(CultureInfo.InvariantCulture));
                }
                if (!messageSet.c_ESG)
                {
                    if (messageSet.c_ZKB == c_CV.C)
                        arguments.Add("UID");
                    arguments.Add(messageSet.c_DPG(uidValidity));
                }
                // The Exchange greeting is passed to each criterion, which may format its search
                // key differently for that server.
                bool
                        isExchange = c_BAC != null && c_BAC.IndexOf("The Microsoft Exchange") >= 0;
                for (int i = 0; i < criteria.Length; i++)
                {
                    if (criteria[i] != null)
                        criteria[i].c_NSG(arguments, isExchange);
                }
                ImapResponse
                    response;
                if (sequenceType == c_CV.C)
                    response = c_GNG("UID SEARCH", arguments.ToArray());
                else
                    response = c_GNG("SEARCH", arguments.ToArray());
                ImapMessageCollection
                    messages = new ImapMessageCollection();
                ArrayList
                    sets = new ArrayList();
                ImapMessageSet
                    currentSet = new ImapMessageSet(sequenceType, uidValidity);
                foreach (ImapResponseLine line in response.c_XLG())
                {
                    if (line.Code != "SEARCH")
                        continue;
                    string[]
                        values = line.Parameters.Split(new char[] { ' ' });
                    foreach (string value in values)
                    {
                        if (value.Length == 0)
                            continue;
                        uint
                            number = c_JV.c_OCC(c_GV.c_MXB(value, c_BB.c_GHB), 0);
                        // A result of 0 is treated as a parse failure, since neither sequence
                        // numbers nor UIDs can be zero.
                        if (number == 0)
                            throw new ImapException("Unable to parse server response.",
                               MailClientExceptionStatus.ParsingError);
                        switch (parts)
                        {
                            case ImapEnvelopeParts.MessageInboxIndex:
                                // Sequence numbers are stored as int, so larger values are
                                // rejected rather than wrapped.
                                if (number > int.MaxValue)
                                    throw new ImapException("Unable to parse server response.",
                                       MailClientExceptionStatus.ParsingError);
                                var
                                    message = new ImapMessage((int) number, parts);
                                messages.Add(message);
                                break;
                            case ImapEnvelopeParts.UniqueId:
                                message = new ImapMessage(0, parts);
                                message.c_XMG("UID", ImapMessageSet.c_LMG(uidValidity, number), true);
                                messages.Add(message);
                                break;
                            default:
                                currentSet.c_SBA(number);
                                // For other parts the hits are batched so that no fetch command
                                // grows too long. A batch is closed once it passes 64 numbers, so
                                // each holds 65 at most.
                                if (currentSet.Count > 64)
                                {
                                    currentSet.c_QSG();
                                    sets.Add(currentSet);
                                    currentSet = new ImapMessageSet(sequenceType, uidValidity);
                                }
                                break;
                        }
                    }
                }
                if (currentSet.Count > 0)
                {
                    currentSet.c_QSG();
                    sets.Add(currentSet);
                    currentSet = null;
                }
                // Index-only and UID-only results need no fetch; all other parts are fetched per
                // batch with peek set, so \Seen is not set.
                switch (parts)
                {
                    case ImapEnvelopeParts.MessageInboxIndex:
                    case ImapEnvelopeParts.UniqueId:
                        messages.c_RSG(parts);
                        return messages;
                    default:
                        foreach (ImapMessageSet set in sets)
                            c_EPG(messages, set, (int) parts, uidValidity, true, null, -1);
                        c_KPG(messages, (int) parts);
                        messages.c_RSG(parts);
                        return messages;
                }
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private void c_SSG(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords)
        {
            if (messageSet.Count == 0)
                return;
            c_SSE();
            try
            {
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                StringBuilder
                   item = new StringBuilder("FLAGS");
                // A modifier of Remove gives "-FLAGS" and Replace gives plain "FLAGS"; any other
                // value adds flags with "+FLAGS".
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
                   flagList = c_JV.c_MQG(flags, keywords);
                uint
                   uidValidity = (uint) c_TLG.UidValidity;
                StringBuilder
                   sequence = messageSet.c_DPG(uidValidity);
                if (messageSet.c_ZKB == c_CV.C)
                    c_GNG("UID STORE", sequence, item, flagList);
                else
                    c_GNG("STORE", sequence, item, flagList);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private ImapCopyMessageReference c_WSG(ImapMessageSet messageSet, string targetFolder)
        {
            if (messageSet.Count == 0)
                return null;
            c_SSE();
            try
            {
                c_LLG();
                if (c_TLG == null)
                    throw new InvalidOperationException(
                       "No folder is selected.");
                uint
                   uidValidity = (uint) c_TLG.UidValidity;
                StringBuilder
                   sequence = messageSet.c_DPG(uidValidity);
                ImapResponse
                   response;
                if (messageSet.c_ZKB == c_CV.C)
                    response = c_GNG("UID COPY", sequence, c_JV.c_UOG(targetFolder));
                else
                    response = c_GNG("COPY", sequence, c_JV.c_UOG(targetFolder));
                // COPYUID is read only when the server has UIDPLUS. Without it, no mapping is
                // returned even though the copy succeeded.
                if (((c_RLG & c_TNG) & ImapFeatures.UidPlus) == 0)
                    return null;
                ImapResponseLine
                   copyLine = response.c_LOG("OK", "COPYUID");
                if (copyLine == null || copyLine.Parameters == null)
                    throw new ImapException(string.Format(
                       CultureInfo.InvariantCulture,
                       "Missing expected '{0}' response.", "COPYUID"),
                      MailClientExceptionStatus.InvalidResponse);
                c_GV
                   data = c_GV.c_AMB(copyLine.Parameters, response, c_M9B);
                // COPYUID holds the target UIDVALIDITY, the source UID set and the target UID set.
                // Note that only two items are checked before index 2 is read.
                if (data.c_YJB < 2)
                    throw new ImapException("Unable to parse server response.",
                       MailClientExceptionStatus.ParsingError);
                uint
                   targetUidValidity = c_JV.c_OCC(data.c_RMG(0), 0);
                string
                   sourceUids = data.c_RMG(1);
                string
                   targetUids = data.c_RMG(2);
                uint[]
                   sourceUidList = c_JV.c_CTG(sourceUids);
                uint[]
                   targetUidList = c_JV.c_CTG(targetUids);
                return new ImapCopyMessageReference(uidValidity, targetUidValidity, sourceUidList, targetUidList);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_ETG(string folderName, global::c_UW message, ImapMessageFlags flags, string[] keywords)
        {
            c_SSE();
            try
            {
                c_LLG();
                return c_FQG(folderName, (global::c_UW
                    )message.c_YGA(), flags, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_ETG(string folderName, MailMessage message, ImapMessageFlags flags, string[] keywords)
        {
            c_SSE();
            try
            {
                c_LLG();
                return c_FQG(folderName, message.c_FTG(), flags, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_ETG(string folderName, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords)
        {
            c_UW message = new c_UW();
            if (from != null && from.Length > 0)
                message.c_HTG.Add("From", from);
            if (to != null && to.Length > 0)
                message.c_HTG.Add("To", to);
            // The built message is stamped with the local current time and a new Message-ID. From,
            // To and Subject are set only when non-empty, and a null body is sent as empty.
            message.c_LQG = new MailDateTime(DateTime.Now);
            message.c_NQG = new MessageIdentifier();
            if (subject != null && subject.Length > 0)
                message.c_N1D = subject;
            if (body == null)
                body = "";
            message.c_T3D(body);
            c_SSE();
            try
            {
                c_LLG();
                return c_FQG(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_ETG(string folderName, Stream stream, ImapMessageFlags flags, string[] keywords)
        {
            c_SSE();
            try
            {
                c_LLG();
                global::c_UW
                   message = new global::c_UW();
                // c_G7 is set before loading so the stream or file is read in that mode.
                message.c_G7 = c_BX.B;
                message.c_WNC(stream);
                return c_FQG(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_ETG(string folderName, string fileName, ImapMessageFlags flags, string[] keywords)
        {
            c_SSE();
            try
            {
                c_LLG();
                global::c_UW
                   message = new global::c_UW();
                message.c_G7 = c_BX.B;
                message.c_WNC(fileName);
                return c_FQG(folderName, message, flags, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private string c_JTG(string folderName, Stream stream, ImapMessageFlags flags, MailDateTime date, string[] keywords)
        {
            c_SSE();
            try
            {
                c_LLG();
                return c_FQG(folderName, stream, flags, date, keywords);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private void c_U1E(string command, object[] parameters)
        {
            c_SSE();
            try
            {
                c_ZSE();
                bool
                   isUid = string.Compare(
                      command, "UID", true, CultureInfo.InvariantCulture) == 0;
                int
                   start = 0;
                // For "UID", the first string parameter is the subcommand, so "UID" plus "FETCH"
                // is sent as the command "UID FETCH".
                if (isUid && parameters.Length > 0 && parameters[0] is string)
                {
                    command += " " + parameters[0];
                    start = 1;
                }
                // Only byte arrays, passed as they are, and strings, wrapped as StringBuilder, are
                // allowed. A null or any other type throws and reports its index in the caller's
                // array.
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
                // The tag and the uppercased command are kept so c_UUE can read the reply later;
                // this send and that read must be paired one to one.
                c_VWA = c_GUE(null, command, arguments);
                c_BCB = command.ToUpper(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                c_TSE();
            }
        }

        private ImapResponse c_UUE()
        {
            c_SSE();
            try
            {
                c_ZSE();
                ImapResponse
                   response = c_HNG(
                      c_BCB, c_EV.A, c_VWA, false);
                // The false argument appears to stop c_ZCF from throwing on a NO or BAD reply, so
                // raw commands return the server's answer as it is.
                c_ZCF(c_BCB, response, false);
                return response;
            }
            catch (Exception ex)
            {
                c_JHA(ex);
                throw;
            }
            finally
            {
                // The stored tag and command are cleared even on failure, so a stale tag is never
                // read by a later call.
                c_BCB = null;
                c_VWA = null;
                c_TSE();
            }
        }

        private byte[] c_LTG(int sequenceNumber, int fields, long offset, int length)
        {
            ImapMessageSet
               messageSet = ImapMessageSet.c_RUC(sequenceNumber);
            ImapMessageCollection
               messages = c_FSG(messageSet, fields, false, offset, length);
            ImapMessage
               message = messages.Find(sequenceNumber);
            if (message == null)
                throw new ImapException("Message not found.",
                   MailClientExceptionStatus.OperationFailure);
            byte[]
               data;
            // The fields value chooses which buffer holds the result: c_QTG for c_BPG, c_RTG for
            // anything else. An empty fetch throws rather than returning null.
            if (fields == c_BPG)
                data = message.c_QTG;
            else
                data = message.c_RTG;
            if (data == null)
                throw new ImapException("No message data found in response.",
                   MailClientExceptionStatus.OperationFailure);
            return data;
        }

        private byte[] c_LTG(string uid, int fields, long offset, int length)
        {
            ImapMessageSet
               messageSet = ImapMessageSet.c_RUC(uid);
            ImapMessageCollection
               messages = c_FSG(messageSet, fields, false, offset, length);
            ImapMessage
               message = messages.Find(uid);
            if (message == null)
                throw new ImapException("Message not found.",
                   MailClientExceptionStatus.OperationFailure);
            byte[]
               data;
            if (fields == c_BPG)
                data = message.c_QTG;
            else
                data = message.c_RTG;
            if (data == null)
                throw new ImapException("No message data found in response.",
                   MailClientExceptionStatus.OperationFailure);
            return data;
        }
    }
}
