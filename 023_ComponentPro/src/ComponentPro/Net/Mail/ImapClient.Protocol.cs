/*
 * Implements the IMAP side of the client. ConnectInternal opens the connection and reads the
 * server greeting. ParseCapabilities turns the capability list into feature flags and a list of
 * login methods, and StartTls and AuthenticateCore both re-run it after they change the session.
 * Message data travels through FetchMessages, SendFetch, ParseFetchResponse and ParseFetchLine
 * into an ImapMessageCollection, and FetchTextParts and DownloadPart reuse ParseFetchLine to pull
 * single parts. AppendMessage uploads a message and returns its new id when UID extensions are
 * enabled. GetCapability always reads the string last stored in c_Q3C, and c_D8E holds the
 * features that AppendMessage and AuthenticateCore check later.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.Sockets;

namespace ComponentPro.Net.Mail
{
    public partial class ImapClient : Component
    {
        #region tags

        /// <summary>
        /// Gets a unique value to be used as a tag.
        /// </summary>
        private string GetNextTag()
        {
            // Produces "R" followed by the counter in at least five uppercase hex digits, so a
            // counter of 26 gives "R0001A" and a counter above 0xFFFFF gives more digits. The
            // post-increment makes each call return a different tag until the counter wraps.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:X5}", "R", c_H8E++);
        }
        #endregion

        #region internal & protected methods

        /// <summary>
        /// Connects, reads the greeting and returns its text: the greeting's Description, or its
        /// Parameters when the Description is empty. The host name is trimmed before it is checked,
        /// so a name made only of spaces fails the empty-name check, and ports outside 1..65535 are
        /// rejected before any network activity.
        /// </summary>
        internal string ConnectInternal(string serverName, int serverPort, c_SJ tlsSettings, SecurityMode security)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }
            serverName = serverName.Trim();

            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", "serverName");
            }

            if (!c_MA.c_QVC(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", "serverName");
            }

            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
            }
            // c_Q8E runs before the try block. All failures after this point go through c_EOC in
            // the inner handlers and then through c_M9E in the outer handler.
            c_Q8E();
            try
            {
                try
                {
                    c_Y8E(MailClientState.Connecting);

                    c_SRE();

                    c_TQE(TraceEventType.Information, c_OM.Info, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Production Version)].",
                        serverName, serverPort, "UltimateMail", this.GetType().Assembly.GetName().Version, c_KXE != null ? c_KXE.ToString() : "NONE");

                    // The new c_HM receives this client, c_KXE (the value the trace line above
                    // reports as the proxy), the host and the port. The host and port are then
                    // stored in c_POC and c_QOC.
                    c_JSC = new c_HM(this, c_KXE, serverName, serverPort);

                    c_POC = serverName;
                    c_QOC = serverPort;

                    // With Implicit security, c_LBF runs before the greeting is read. With
                    // Explicit security, StartTls runs only after the plain-text greeting and
                    // capabilities have been processed.
                    if (security == SecurityMode.Implicit)
                    {
                        c_JSC.c_MBF(c_K8E, c_M8E);
                        // A null tlsSettings is replaced with a new c_SJ, and a given one is
                        // swapped for the result of c_J1C. The empty c_FVE is then filled with
                        // ServerName before c_LBF receives the settings.
                        if (tlsSettings == null)
                        {
                            tlsSettings = new c_SJ();
                        }
                        else
                        {
                            tlsSettings = tlsSettings.c_J1C();
                        }

                        if (string.IsNullOrEmpty(tlsSettings.c_FVE))
                        {
                            tlsSettings.c_FVE = ServerName;
                        }
                        c_JSC.c_LBF(tlsSettings);
                        c_J8E = true;

                    }

                    // Repeats until c_GNC(1000000) returns true and calls c_H9E after each false
                    // result. The loop has no counter, so it ends only when c_GNC succeeds or one
                    // of the calls throws.
                    while (!c_JSC.c_GNC(1000000))
                    {
                        c_H9E();
                    }

                    // The greeting is read with c_GM.C and a null command. The checks that follow
                    // look for a BYE line, then require an OK line, and a PREAUTH line sets c_A8E.
                    ImapResponse response = c_DAF(null, c_GM.C, null, false);
                    c_N9E(null, response);

                    // When the server greets with BYE, c_G9E is called and c_JSC is cleared before
                    // the exception is thrown. This leaves no half-open connection object behind.
                    if (response.c_NBF("BYE") != null)
                    {
                        c_JSC.c_G9E();
                        c_JSC = null;

                        throw new ImapException("The server has closed the connection.",
                            MailClientExceptionStatus.ConnectionClosed);
                    }

                    ImapResponseLine greeting = response.c_NBF("OK");
                    if (greeting == null)
                    {
                        c_JSC.c_G9E();
                        c_JSC = null;

                        throw new ImapException("Unexpected IMAP response.", MailClientExceptionStatus.InvalidResponse);
                    }

                    if (response.c_NBF("PREAUTH") != null)
                    {
                        c_A8E = true;
                    }

                    // The state becomes Ready before capabilities are parsed. When the greeting
                    // has no CAPABILITY code, ParseCapabilities(null) sends a CAPABILITY command
                    // of its own on this connection.
                    c_Y8E(MailClientState.Ready);

                    // Uses an "OK [CAPABILITY ...]" greeting line when one is present. This saves
                    // a separate CAPABILITY round trip.
                    ImapResponseLine capabilityLine = response.c_NBF("OK", "CAPABILITY");
                    if (capabilityLine != null)
                    {
                        ParseCapabilities(capabilityLine.Parameters);
                    }
                    else
                    {
                        ParseCapabilities(null);
                    }
                    c_Z7E = true;

                    if (security == SecurityMode.Explicit)
                    {
                        StartTls(tlsSettings);
                    }

                    // c_I8E keeps the greeting text using the same Description-then-Parameters
                    // fallback as the return value below. c_S8E runs only on this success path.
                    c_I8E = greeting.Description;
                    if (string.IsNullOrEmpty(c_I8E))
                    {
                        c_I8E = greeting.Parameters;
                    }
                    c_S8E();

                    if (string.IsNullOrEmpty(greeting.Description))
                    {
                        return greeting.Parameters;
                    }
                    else
                    {
                        return greeting.Description;
                    }
                }
                catch (SocketException socketException)
                {
                    c_EOC();

                    throw new ImapException(socketException.Message, socketException, MailClientExceptionStatus.SocketError);
                }
                catch (ProxySocketException proxyException)
                {
                    c_EOC();
                    MailClientExceptionStatus status;
                    // Maps each proxy failure to the closest mail status. For example,
                    // HostNotReachable becomes UnknownProxyHost, and any status not listed becomes
                    // SocketError.
                    switch (proxyException.Status)
                    {
                        case ProxySocketExceptionStatus.ConnectionFailed:
                            status = MailClientExceptionStatus.ConnectionFailed;
                            break;
                        case ProxySocketExceptionStatus.HostNotFound:
                            status = MailClientExceptionStatus.UnknownHost;
                            break;
                        case ProxySocketExceptionStatus.HostNotReachable:
                            status = MailClientExceptionStatus.UnknownProxyHost;
                            break;
                        case ProxySocketExceptionStatus.HostClosed:
                            status = MailClientExceptionStatus.ConnectionClosed;
                            break;
                        default:
                            status = MailClientExceptionStatus.SocketError;
                            break;
                    }
                    throw new ImapException(proxyException.Message, proxyException, status);
                }
                catch
                {
                    c_EOC();
                    throw;
                }
            }
            catch (Exception exception)
            {
                c_M9E(exception);
                throw;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns null when the capability is absent. When it is present, it returns the text
        /// after "=" from every occurrence, joined by spaces. For "IMAP4rev1 AUTH=PLAIN AUTH=LOGIN
        /// IDLE", the name "AUTH" gives "PLAIN LOGIN" and "IDLE" gives an empty, non-null string.
        /// </summary>
        private string GetCapability(string name)
        {
            // The name is placed into the pattern unescaped, so callers must escape regex
            // characters themselves, as in "LITERAL\\+". The name must begin at the start or after
            // a space and end at the end, a space or "=", so "XIDLE" does not match "IDLE".
            string pattern = string.Format(CultureInfo.InvariantCulture, @"(?:^|\x20){0}(?:$|\x20|=([^\x20]*))",
                name);
            // IgnoreCase makes matching independent of letter case. Multiline lets ^ and $ also
            // match at line breaks inside c_Q3C.
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match match = regex.Match(c_Q3C);
            if (!match.Success)
            {
                return null;
            }
            StringBuilder result = new StringBuilder();
            do
            {
                if (result.Length > 0)
                {
                    result.Append(' ');
                }
                // Group 1 is empty for a bare name with no "=value", which is how a capability
                // like IDLE yields "" rather than null.
                result.Append(match.Groups[1].Value);
                match = match.NextMatch();
            } while (match.Success);

            return result.ToString();
        }

        /// <summary>
        /// Internal. Parses the CAPABILITY command result and initializes internal fields.
        /// </summary>
        private void ParseCapabilities(string capabilities)
        {
            if (capabilities == null)
            {
                //Get server capabilities.
                ImapResponse response = c_BAF("CAPABILITY");
                ImapResponseLine line = response.c_NBF("CAPABILITY", null);
                if (line == null || line.Parameters == null)
                {
                    throw new ImapException(string.Format(CultureInfo.InvariantCulture,
                        "Missing expected '{0}' response.", "CAPABILITY"), MailClientExceptionStatus.InvalidResponse);
                }
                capabilities = line.Parameters;
            }

            // Must be assigned before any GetCapability call below, because GetCapability matches
            // against c_Q3C.
            c_Q3C = capabilities;

            ImapFeatures features = ImapFeatures.None;

            if (GetCapability("UIDPLUS") != null)
            {
                features |= ImapFeatures.UniqueIdPlus;
            }

            if (GetCapability("IDLE") != null)
            {
                features |= ImapFeatures.Idle;
            }

            if (GetCapability("LITERAL\\+") != null)
            {
                features |= ImapFeatures.LiteralPlus;
            }

            if (GetCapability("XLIST") != null)
            {
                features |= ImapFeatures.Xlist;
            }

            // The method list is built in a fixed order, starting with clear-text login, whatever
            // order the server lists its AUTH values in.
            ArrayList methods = new ArrayList();

            // LOGINDISABLED leaves clear-text login out of the list and sets c_E8E. Without it,
            // c_E8E is reset to false, so a later parse can re-enable the method.
            if (GetCapability("LOGINDISABLED") != null)
            {
                c_E8E = true;
            }
            else
            {
                methods.Add(MailClientAuthenticationMethod.RegularClearText);
                c_E8E = false;
            }

            string auth = GetCapability("AUTH");
            if (auth != null)
            {
                // The space padding lets each IndexOf match only whole names. " PLAIN LOGIN "
                // contains " LOGIN ", but a value of "XLOGIN" would not match " LOGIN ".
                // Upper-casing makes the check case-insensitive.
                auth = " " + auth.ToUpper(CultureInfo.InvariantCulture) + " ";

                if (auth.IndexOf(" CRAM-MD5 ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslCramMd5);
                }

                if (auth.IndexOf(" DIGEST-MD5 ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslDigestMd5);
                }

                if (auth.IndexOf(" PLAIN ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslPlain);
                }

                if (auth.IndexOf(" LOGIN ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslLogin);
                }

                if (auth.IndexOf(" EXTERNAL ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.External);
                }

                if (auth.IndexOf(" NTLM ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslNtlm);
                }

                if (auth.IndexOf(" GSSAPI ") >= 0)
                {
                    methods.Add(MailClientAuthenticationMethod.SaslKerberosGssApi);
                }
            }

            string compress = GetCapability("COMPRESS");
            if (compress != null)
            {
                // Only a DEFLATE value in COMPRESS sets the Compression flag. Other COMPRESS
                // values are ignored.
                compress = " " + compress.ToUpper(CultureInfo.InvariantCulture) + " ";

                if (compress.IndexOf(" DEFLATE ") >= 0)
                {
                    features |= ImapFeatures.Compression;
                }
            }

            c_D8E = features;
            // c_B8E receives the collected methods, and c_C8E receives a separate array with the
            // same elements, produced by Array.Clone.
            c_B8E = (MailClientAuthenticationMethod[])methods.ToArray(typeof(MailClientAuthenticationMethod));
            c_C8E = (MailClientAuthenticationMethod[])c_B8E.Clone();

            // The PREAUTH capability only ever sets c_A8E to true and never clears it.
            if (GetCapability("PREAUTH") != null)
            {
                c_A8E = true;
            }
        }

        /// <summary>
        /// Upgrades an existing plain connection. A null tlsSettings becomes a new c_SJ whose c_FVE
        /// is ServerName, and a non-null one with an empty c_FVE is filled the same way. STARTTLS
        /// is sent before c_LBF, and c_J8E is set only after the capabilities have been re-read.
        /// </summary>
        private void StartTls(c_SJ tlsSettings)
        {
            if (tlsSettings == null)
            {
                tlsSettings = new c_SJ();
                tlsSettings.c_FVE = ServerName;
            }

            c_BAF("STARTTLS");

            if (string.IsNullOrEmpty(tlsSettings.c_FVE))
            {
                tlsSettings.c_FVE = ServerName;
            }
            c_JSC.c_LBF(tlsSettings);

            // Get the server features after entering the encrypt mode.
            ParseCapabilities(null);
            c_J8E = true;
        }

        /// <summary>
        /// Sends LIST with an empty reference and the folder passed through c_MM.c_ACF, and builds
        /// a Mailbox from the first untagged LIST line. It returns null when the response has no
        /// LIST line or the line has no parameters. checkResponse is passed on to c_BAF.
        /// </summary>
        private Mailbox GetMailboxInfo(string folder, bool checkResponse)
        {
            ImapResponse response = c_BAF(checkResponse, "LIST", "", c_MM.c_ACF(folder));
            ImapResponseLine line = response.c_NBF("LIST", null);

            if (line == null || line.Parameters == null)
            {
                return null;
            }

            c_JM list = c_JM.c_Z2C(line.Parameters, response, c_CRC);
            Mailbox mailbox = Mailbox.c_CCF(list, "LIST");
            return mailbox;
        }

        /// <summary>
        /// Builds and sends one FETCH or UID FETCH and returns its response. fetchFlags equal to
        /// c_P8E asks for headers only, and c_O8E asks for the whole message. Any other value is
        /// treated as a set of ImapFetchAttribute bits.
        /// </summary>
        private ImapResponse SendFetch(ImapMessageIdSet messageSet, int fetchFlags, uint uidValidity, bool ignoreMissing, string range)
        {
            StringBuilder items;

            if (fetchFlags == c_P8E)
            {
                // When the set uses the c_FM.C kind, which also selects UID FETCH below, UID is
                // added so each returned item can be matched to its id.
                if (messageSet.c_KAA == c_FM.C)
                {
                    items = new StringBuilder("(UID BODY.PEEK[HEADER])");
                }
                else
                {
                    items = new StringBuilder("(BODY.PEEK[HEADER])");
                }
            }
            else if (fetchFlags == c_O8E)
            {
                StringBuilder bodyItems = new StringBuilder();

                bodyItems.Append('(');
                if (messageSet.c_KAA == c_FM.C)
                {
                    bodyItems.Append("UID ");
                }
                bodyItems.Append("BODY");
                // PEEK is added only when the UsePeekForGetMessage option is set. Without it,
                // fetching the full body is left to the server's default handling of BODY[].
                if ((c_GPC & ImapOptions.UsePeekForGetMessage) != ImapOptions.None)
                {
                    bodyItems.Append(".PEEK");
                }
                bodyItems.Append("[]");

                // A range string such as "0.65536" becomes "BODY[]<0.65536>", which asks for a
                // partial fetch.
                if (range != null)
                {
                    bodyItems.Append('<').Append(range).Append('>');
                }

                bodyItems.Append(')');

                items = bodyItems;
            }
            else
            {
                // Each attribute is appended with a trailing space, and that last space is later
                // overwritten by ")". For example, Uid and Flags give "(UID FLAGS)".
                StringBuilder attributeItems = new StringBuilder();

                attributeItems.Append('(');

                if ((fetchFlags & (int)ImapFetchAttribute.Uid) == (int)ImapFetchAttribute.Uid ||
                    messageSet.c_KAA == c_FM.C)
                {
                    attributeItems.Append("UID ");
                }

                if ((fetchFlags & (int)ImapFetchAttribute.Rfc822Size) == (int)ImapFetchAttribute.Rfc822Size)
                {
                    attributeItems.Append("RFC822.SIZE ");
                }

                if ((fetchFlags & (int)ImapFetchAttribute.Flags) == (int)ImapFetchAttribute.Flags)
                {
                    attributeItems.Append("FLAGS ");
                }

                if ((fetchFlags & (int)ImapFetchAttribute.InternalDate) == (int)ImapFetchAttribute.InternalDate)
                {
                    attributeItems.Append("INTERNALDATE ");
                }

                // Headers take precedence: when the Headers bits are present, ENVELOPE is not
                // requested even if its bit is also set.
                if ((fetchFlags & (int)(ImapFetchAttribute.Headers)) ==
                    (int)(ImapFetchAttribute.Headers))
                {
                    attributeItems.Append("BODY.PEEK[HEADER] ");
                }
                else if ((fetchFlags & (int)ImapFetchAttribute.Envelope) ==
                    (int)ImapFetchAttribute.Envelope)
                {
                    attributeItems.Append("ENVELOPE ");
                }

                // Body and BodyStructure both map to the BODY item. FetchTextParts later uses the
                // Body flag to load the text parts separately.
                if ((fetchFlags & (int)ImapFetchAttribute.BodyStructure) == (int)ImapFetchAttribute.BodyStructure ||
                    (fetchFlags & (int)ImapFetchAttribute.Body) == (int)ImapFetchAttribute.Body)
                {
                    attributeItems.Append("BODY ");
                }

                // A length of 1 means only "(" was written. Adding RFC822.SIZE avoids turning it
                // into a lone ")" on the next line.
                if (attributeItems.Length == 1)
                {
                    attributeItems.Append("RFC822.SIZE ");
                }

                attributeItems[attributeItems.Length - 1] = ')';

                items = attributeItems;
            }

            StringBuilder sequenceSet = messageSet.c_KCF(uidValidity);

            string command = null;
            if (messageSet.c_KAA == c_FM.C)
            {
                command = "UID FETCH";
            }
            else
            {
                command = "FETCH";
            }

            string commandText = c_CAF(null, command, sequenceSet, items);
            // The response is read here, and c_N9E checks it separately. This lets the one known
            // "previously expunged" NO reply pass without an error when ignoreMissing is set.
            ImapResponse response = c_DAF(command, c_GM.A, commandText, false);

            bool checkResponse = true;
            if (ignoreMissing && response.Code == ImapResponseCode.No && response.Description ==
                "Some messages in the mailbox had previously been expunged and could not be returned.")
            {
                checkResponse = false;
            }

            c_N9E(command, response, checkResponse);
            return response;
        }

        /// <summary>
        /// Makes at most two FETCH round trips. After the first, c_OCF(fetchFlags) returns a set to
        /// fetch again, and when it is still non-null after the retry, ParsingError is thrown
        /// unless ignoreMissing is set.
        /// </summary>
        private void FetchMessages(ImapMessageCollection messages, ImapMessageIdSet messageSet, int fetchFlags,
            uint uidValidity, bool ignoreMissing, string range, long offset)
        {
            ImapResponse response = SendFetch(messageSet, fetchFlags, uidValidity, ignoreMissing, range);
            ParseFetchResponse(messages, response, fetchFlags, uidValidity, c_CRC, offset);

            messageSet = messages.c_OCF(fetchFlags);
            if (messageSet != null)
            {
                response = SendFetch(messageSet, fetchFlags, uidValidity, ignoreMissing, range);
                ParseFetchResponse(messages, response, fetchFlags, uidValidity, c_CRC, offset);
            }

            messageSet = messages.c_OCF(fetchFlags);
            if (messageSet != null && !ignoreMissing)
            {
                throw new ImapException("One or more messages missing.",
                    MailClientExceptionStatus.ParsingError);
            }
        }

        /// <summary>
        /// Does nothing unless the Body flag is set. For each message, it fetches each real part
        /// whose c_VCF is "plain" or "html" by sequence number and stores it through LoadPartData.
        /// </summary>
        private void FetchTextParts(ImapMessageCollection messages, int fetchFlags)
        {
            if ((fetchFlags & (int)ImapFetchAttribute.Body) !=
                (int)ImapFetchAttribute.Body)
            {
                return;
            }

            StringBuilder command = new StringBuilder();
            for (int i = 0; i < messages.Count; i++)
            {
                ImapMessage message = messages[i];
                int sequenceNumber = message.SequenceNumber;
                string plainText = null;
                string htmlText = null;
                bool messageMissing = false;
                foreach (ImapMessagePart part in message.GetParts())
                {
                    if (part.Kind != EmailMessagePartKind.RealPart)
                    {
                        continue;
                    }

                    switch (part.c_VCF)
                    {
                        case "plain":
                            if (plainText != null)
                            {
                                // plainText and htmlText stay null in this loop, so this check
                                // lets every plain or html part through.
                                continue;
                            }
                            break;
                        case "html":
                            if (htmlText != null)
                            {
                                continue;
                            }
                            break;
                        default:
                            continue;
                    }

                    command.Length = 0;
                    command.Append("(BODY");
                    if ((c_GPC & ImapOptions.UsePeekForGetMessage) !=
                        ImapOptions.None)
                    {
                        command.Append(".PEEK");
                    }
                    command.Append("[");
                    command.Append(part.c_WCF);
                    command.Append("])");

                    // Passing false lets this method inspect the response code itself. NO with the
                    // exact "could not be FETCHed" text marks the message missing, any other NO or
                    // a BAD throws, and every other code is treated as success.
                    ImapResponse response = c_BAF(false, "FETCH", sequenceNumber, command);
                    switch (response.Code)
                    {
                        case ImapResponseCode.No:
                            if (response.Description !=
                                "Some messages could not be FETCHed (Failure)")
                            {
                                throw new ImapException(response);
                            }
                            //Message missing exception.
                            messageMissing = true;
                            break;
                        case ImapResponseCode.Bad:
                            throw new ImapException(response);
                    }

                    if (messageMissing)
                    {
                        break;
                    }

                    LoadPartData(message, part, response, c_CRC);
                }
                // A missing message is removed, and i is stepped back so the element that moves
                // into slot i is not skipped. For example, removing index 2 of 5 makes the next
                // pass look at the former index 3 at index 2.
                if (messageMissing)
                {
                    messages.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Returns null with a sequence number of 0 for lines that are not FETCH. Otherwise the
        /// parameters must parse into exactly two items: a sequence number of at least 1 and a
        /// nested list. Anything else throws ParsingError, so "12 (UID 7)" gives 12 and the list
        /// "(UID 7)".
        /// </summary>
        private static c_JM ParseFetchLine(ImapResponseLine line,
          ImapResponse response, Encoding encoding, out int sequenceNumber)
        {
            if (line.Code != "FETCH")
            {
                sequenceNumber = 0;
                return null;
            }

            c_JM data = c_JM.c_Z2C(line.Parameters, response, encoding);
            if (data.c_Y9C != 2)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }

            // c_Y2C gets -1 as its fallback here, and the check below rejects both that fallback
            // and 0.
            sequenceNumber = c_MM.c_Y2C(data.c_YCF(0), -1);
            if (sequenceNumber < 1)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }

            data = data.c_R9E(1) as c_JM;
            if (data == null)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }
            return data;
        }

        /// <summary>
        /// Scans every FETCH line for the item named "BODY[" + part spec + "]", compared without
        /// regard to case, and stores the data through c_U9E under "BODY." plus the upper-cased
        /// subtype, such as "BODY.HTML". When c_BDF returns null, nothing is stored.
        /// </summary>
        private static void LoadPartData(ImapMessage message,
            ImapMessagePart part, ImapResponse response, Encoding encoding)
        {
            string expectedName = "BODY[" + part.c_WCF + "]";
            foreach (ImapResponseLine line in response.c_P9E())
            {
                int sequenceNumber;
                c_JM data = ParseFetchLine(line, response, encoding, out sequenceNumber);
                if (data == null)
                {
                    continue;
                }

                // Items come as name/value pairs, so the index steps by 2. The bound c_Y9C - 1
                // skips a trailing name that has no value after it.
                for (int i = 0; i < data.c_Y9C - 1; i += 2)
                {
                    string name = data.c_YCF(i);
                    if (name != null &&
                        string.Compare(name, expectedName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        object value = data.c_R9E(i + 1);
                        Stream stream = part.c_BDF(value);

                        if (stream != null)
                        {
                            message.c_U9E("BODY." + part.c_VCF.ToUpper(
                                CultureInfo.InvariantCulture), stream, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each FETCH line's sequence number to the collection with a null name, then adds
        /// only the attributes that fetchFlags asked for. Names not listed in the switch are
        /// dropped.
        /// </summary>
        private static void ParseFetchResponse(ImapMessageCollection messages, ImapResponse response,
            int fetchFlags, uint uidValidity, Encoding encoding, long offset)
        {
            foreach (ImapResponseLine line in response.c_P9E())
            {
                int sequenceNumber;
                c_JM data = ParseFetchLine(line, response, encoding, out sequenceNumber);
                if (data == null)
                {
                    continue;
                }

                messages.c_U9E(sequenceNumber, null, null, fetchFlags);

                for (int i = 0; i < data.c_Y9C - 1; i += 2)
                {
                    string name = data.c_YCF(i);
                    if (name == null)
                    {
                        continue;
                    }

                    name = name.ToUpper(CultureInfo.InvariantCulture);

                    // With an offset of 0 or more, a partial item such as "BODY[]<0>" ends with
                    // "<0>" and is renamed "BODY[]", so the full-body case below accepts it. An
                    // item ending with another offset keeps its name and falls to the default
                    // case.
                    if (offset >= 0)
                    {
                        if (name.StartsWith("BODY[") || name.StartsWith("BODY.PEEK[]<") ||
                            name.StartsWith("RFC822"))
                        {
                            if (name.EndsWith("<" + offset + ">"))
                            {
                                name = "BODY[]";
                            }
                        }
                    }

                    object value = data.c_R9E(i + 1);
                    // A continue inside this switch skips to the next item pair, so c_U9E is not
                    // called for that attribute.
                    switch (name)
                    {
                        case "UID":
                            {
                                // The UID value is read as ASCII, and 0 (also the fallback for
                                // text that cannot be parsed) throws. The stored value is the id
                                // that c_O7E builds from uidValidity and the uid.
                                uint uid = c_MM.c_CDF(
                                    c_JM.c_YCD(value, Encoding.ASCII), 0);
                                if (uid == 0)
                                {
                                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                                }

                                value = ImapMessageIdSet.c_O7E(uidValidity, uid);
                            }
                            break;
                        case "RFC822.SIZE":
                            if ((fetchFlags & (int)ImapFetchAttribute.Rfc822Size) !=
                                (int)ImapFetchAttribute.Rfc822Size)
                            {
                                continue;
                            }
                            break;
                        case "FLAGS":
                            if ((fetchFlags & (int)ImapFetchAttribute.Flags) !=
                                (int)ImapFetchAttribute.Flags)
                            {
                                continue;
                            }
                            break;
                        case "INTERNALDATE":
                            if ((fetchFlags & (int)ImapFetchAttribute.InternalDate) !=
                                (int)ImapFetchAttribute.InternalDate)
                            {
                                continue;
                            }
                            break;
                        case "BODY[HEADER]":
                        case "BODY.PEEK[HEADER]":
                        case "RFC822.HEADER":
                            // Header items are also kept when fetchFlags is exactly c_P8E, the
                            // header-only mode of SendFetch, which sets no Headers bit.
                            if ((fetchFlags & (int)(ImapFetchAttribute.Headers)) !=
                                (int)(ImapFetchAttribute.Headers) && fetchFlags != c_P8E)
                            {
                                continue;
                            }
                            break;
                        case "ENVELOPE":
                            if ((fetchFlags & (int)ImapFetchAttribute.Envelope) !=
                                (int)ImapFetchAttribute.Envelope)
                            {
                                continue;
                            }
                            break;
                        case "BODY":
                            if ((fetchFlags & (int)ImapFetchAttribute.BodyStructure) !=
                                (int)ImapFetchAttribute.BodyStructure && (fetchFlags & (
                                (int)ImapFetchAttribute.Body)) != (int)ImapFetchAttribute.Body)
                            {
                                continue;
                            }
                            break;
                        case "BODY[]":
                        case "BODY.PEEK[]":
                        case "RFC822":
                            // Full message bodies are kept only in the c_O8E mode, never as part
                            // of an attribute fetch.
                            if (fetchFlags != c_O8E)
                            {
                                continue;
                            }
                            break;
                        default:
                            continue;
                    }
                    messages.c_U9E(sequenceNumber, name, value,
                            fetchFlags);
                }
            }
        }

        /// <summary>
        /// Writes one part of the selected folder's message to output, always using PEEK, and
        /// returns true once the data is written and output is closed. It returns false when a
        /// value is neither bytes nor an empty string, or when no item with the expected name is
        /// found. It throws InvalidOperationException when no folder is selected.
        /// </summary>
        private bool DownloadPart(ImapMessageIdSet messageSet, string partSpecifier, bool partial, Stream output)
        {
            ImapMessagePart part = ImapMessagePart.c_GDF(partSpecifier);
            // output is replaced by the stream that c_HDF returns for this part, and all later
            // writes and the Close go to that stream.
            output = part.c_UM.c_HDF(output);

            c_Q8E();
            try
            {
                c_C9E();

                if (c_F8E == null)
                {
                    throw new InvalidOperationException("No folder is selected.");
                }

                int offset = 0;
                int chunkSize = 65536;
                while (true)
                {
                    StringBuilder item = new StringBuilder();
                    item.Append("BODY");
                    item.Append(".PEEK");
                    item.Append("[");
                    item.Append(part.c_WCF);
                    item.Append("]");

                    // In partial mode, each request asks for "<offset.65536>". The server labels
                    // its reply "BODY[spec]<offset>", which is the name expectedName is built to
                    // match.
                    if (partial)
                    {
                        item.Append("<");
                        item.Append(offset.ToString(CultureInfo.InvariantCulture));
                        item.Append(".");
                        item.Append(chunkSize.ToString(CultureInfo.InvariantCulture));
                        item.Append(">");
                    }

                    uint uidValidity = (uint)c_F8E.UidValidity;

                    StringBuilder sequenceSet = messageSet.c_KCF(uidValidity);

                    string command;
                    if (messageSet.c_KAA == c_FM.C)
                    {
                        command = "UID FETCH";
                    }
                    else
                    {
                        command = "FETCH";
                    }

                    ImapResponse response = c_BAF(command, sequenceSet, item);

                    string expectedName = "BODY[" + part.c_WCF + "]";
                    if (partial)
                    {
                        expectedName = expectedName + "<" + offset.ToString(CultureInfo.InvariantCulture) + ">";
                    }
                    // A HEADER.FIELDS response name is split across several parsed items, which
                    // the loop below handles by looking for the closing "]" item.
                    bool headerFields = expectedName.ToUpper(CultureInfo.InvariantCulture).IndexOf("[HEADER.FIELDS") >= 0;

                    bool nextChunk = false;
                    foreach (ImapResponseLine line in response.c_P9E())
                    {
                        int sequenceNumber;
                        c_JM data = ParseFetchLine(line, response, c_CRC, out sequenceNumber);
                        if (data == null)
                        {
                            continue;
                        }

                        for (int i = 0; i < data.c_Y9C - 1; i += 2)
                        {
                            string name = data.c_YCF(i);
                            if (name != null)
                            {
                                // When the first piece is a prefix of the expected name, the loop
                                // jumps ahead to the "]" item and treats the value after it as the
                                // data. When no "]" is found, this line's scan stops without a
                                // match.
                                if (headerFields && expectedName.StartsWith(name))
                                {
                                    i += 1;
                                    expectedName = null;
                                    for (; i < data.c_Y9C - 1; i++)
                                    {
                                        name = data.c_YCF(i);
                                        if (name == "]")
                                        {
                                            expectedName = name;
                                            break;
                                        }
                                    }
                                    if (expectedName == null)
                                    {
                                        break;
                                    }
                                }

                                if (string.Compare(name, expectedName, true, 
                                    CultureInfo.InvariantCulture) == 0)
                                {
                                    object value = data.c_R9E(i + 1);
                                    byte[] bytes = value as byte[];
                                    if (bytes == null)
                                    {
                                        // An empty string counts as zero bytes. Any other non-byte
                                        // value, such as a string with text, ends the download
                                        // with false before output is closed.
                                        if (value as string != string.Empty)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            bytes = new byte[0];
                                        }
                                    }

                                    output.Write(bytes, 0, bytes.Length);
                                    // A non-empty chunk advances the offset and requests the next
                                    // one. For a 150000-byte part, the offsets are 0, 65536 and
                                    // 131072 (18928 bytes), then 150000, whose empty reply closes
                                    // output and returns true.
                                    if (partial && bytes.Length > 0)
                                    {
                                        offset += Math.Min(chunkSize, bytes.Length);
                                        nextChunk = true;
                                        break;
                                    }
                                    output.Close();
                                    return true;
                                }
                            }
                        }

                        if (nextChunk)
                        {
                            break;
                        }
                    }

                    if (!nextChunk)
                    {
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                c_M9E(exception);
                throw;
            }
            finally
            {
                // c_S8E runs on every exit, including the returns inside the loop, matching the
                // c_Q8E call before the try.
                c_S8E();
            }
            return false;
        }

        #region Upload

        /// <summary>
        /// Sends APPEND with the encoded folder name, a flag list built from flags and keywords,
        /// the date text and the message stream. It returns null unless UIDPLUS is present in both
        /// c_D8E and c_T7E, and otherwise returns the new message's id.
        /// </summary>
        private string AppendMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime date, string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // c_MM.c_QDF receives the keywords before anything is sent, so a failure there leaves
            // the mailbox untouched.
            c_MM.c_QDF(keywords);

            string dateText = c_MM.c_SDF(date);
            StringBuilder flagList = c_MM.c_UDF(flags, keywords);

            ImapResponse response = c_BAF("APPEND", c_MM.c_ACF(folder),
                flagList, dateText, input);

            if (((c_D8E & c_T7E &
                ImapFeatures.UniqueIdPlus) & ImapFeatures.UniqueIdPlus) == 0)
            {
                return null;
            }

            // Expects "OK [APPENDUID validity uid]". For example, parameters "38505 3955" give
            // c_O7E(38505, 3955). A missing line, fewer than two values, or a zero in either value
            // throws.
            ImapResponseLine line = response.c_NBF("OK", "APPENDUID");
            if (line == null || line.Parameters == null)
            {
                throw new ImapException(string.Format(CultureInfo.InvariantCulture,
                    "Missing expected '{0}' response.", "APPENDUID"), MailClientExceptionStatus.InvalidResponse);
            }

            c_JM values = c_JM.c_Z2C(line.Parameters, response, c_CRC);
            if (values.c_Y9C < 2)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }

            uint uidValidity = c_MM.c_CDF(values.c_YCF(0), 0);
            uint uid = c_MM.c_CDF(values.c_YCF(1), 0);
            if (uidValidity == 0 || uid == 0)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }

            return ImapMessageIdSet.c_O7E(uidValidity, uid);
        }

        /// <summary>
        /// Fills in missing c_VDF (the current local time) and c_WDF (a new MessageIdentifier) on
        /// the caller's message itself, serializes it into memory and appends it. The date sent
        /// with APPEND is that same c_VDF.
        /// </summary>
        private string AppendMessage(string folder, c_WL message, ImapMessageFlags flags, string[] keywords)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (message.c_VDF == null)
            {
                message.c_VDF = new MailDateTime(DateTime.Now);
            }
            if (message.c_WDF == null)
            {
                message.c_WDF = new MessageIdentifier();
            }

            MemoryStream stream = new MemoryStream();
            message.c_D1C(stream);
            // Rewinding is needed because c_D1C leaves the position at the end, and APPEND reads
            // the stream from its current position.
            stream.Position = 0;
            return AppendMessage(folder, stream, flags, message.c_VDF, keywords);
        }

        #endregion

        #region AUTHENTICATE

        /// <summary>
        /// Runs the chosen login exchange, records the user name in c_SLC, refreshes capabilities
        /// when the response carries them, and sets c_A8E. It then may switch on deflate
        /// compression. An unknown method throws ArgumentException before anything is sent.
        /// </summary>
        private void AuthenticateCore(string userName, string password, MailClientAuthenticationMethod method, c_U credential)
        {
            ImapResponse response;

            switch (method)
            {
                case MailClientAuthenticationMethod.SaslPlain:
                    response = AuthenticatePlain(userName, password);
                    break;
                case MailClientAuthenticationMethod.SaslLogin:
                    response = c_ZDF(userName, password);
                    break;
                case MailClientAuthenticationMethod.SaslDigestMd5:
                    response = c_AEF(userName, password);
                    break;
                case MailClientAuthenticationMethod.SaslCramMd5:
                    response = c_BEF(userName, password);
                    break;
                case MailClientAuthenticationMethod.SaslNtlm:
                case MailClientAuthenticationMethod.SaslKerberosGssApi:
                    response = c_CEF(method, userName, password, credential);
                    break;
                case MailClientAuthenticationMethod.RegularClearText:
                    response = LoginClearText(userName, password);
                    break;
                case MailClientAuthenticationMethod.External:
                    response = AuthenticateExternal(userName);
                    break;
                default:
                    throw new ArgumentException("Unknown authentication method.", "method");

            }

            c_SLC = userName;

            // Takes capabilities from an untagged CAPABILITY line first, then from an "OK
            // [CAPABILITY ...]" code. When neither is present, the capabilities parsed earlier
            // stay in force.
            ImapResponseLine line = response.c_NBF("CAPABILITY", null);
            if (line == null)
            {
                line = response.c_NBF("OK", "CAPABILITY");
            }
            if (line != null)
            {
                ParseCapabilities(line.Parameters);
            }
            c_A8E = true;

            // COMPRESS DEFLATE is attempted only when the feature is both offered (c_D8E) and
            // enabled (c_T7E). The false passed to c_N9E means only an Ok code leads to c_GEF, and
            // other replies leave the stream uncompressed.
            if ((c_D8E & c_T7E &
                ImapFeatures.Compression) == ImapFeatures.Compression)
            {
                string commandText = c_CAF(null, "COMPRESS", "DEFLATE");

                response = c_DAF("COMPRESS", c_GM.A, commandText, false);
                c_N9E("COMPRESS", response, false);

                if (response.Code == ImapResponseCode.Ok)
                {
                    c_TQE(TraceEventType.Information, c_OM.Info, "Starting deflate compression.");
                    c_JSC.c_GEF();
                }
            }
        }

        /// <summary>
        /// Sends LOGIN with the user name and password. c_EAF also receives a masked copy of the
        /// command in which the password is replaced by the same number of asterisks, so password
        /// "abc" shows as "LOGIN user1 ***".
        /// </summary>
        private ImapResponse LoginClearText(string userName, string password)
        {
            string command = "LOGIN";

            string commandText = c_EAF(null, command,
                "LOGIN " + userName + " " + "".PadRight(password.Length, '*'), userName, password);
            ImapResponse response = c_DAF(command, c_GM.A, commandText, false);
            c_N9E(command, response);
            return response;
        }

        /// <summary>
        /// A null identity is sent as an empty argument, so the server derives the identity from
        /// the external credentials.
        /// </summary>
        private ImapResponse AuthenticateExternal(string identity)
        {
            if (identity == null)
            {
                return c_BAF("AUTHENTICATE", "EXTERNAL", "");
            }
            return c_BAF("AUTHENTICATE", "EXTERNAL", identity);
        }

        /// <summary>
        /// Runs the PLAIN exchange in two reads. The first read, with c_GM.B, takes the server's
        /// reply to AUTHENTICATE PLAIN, the encoded credentials are sent, and a second read with
        /// c_GM.A takes the final result.
        /// </summary>
        private ImapResponse AuthenticatePlain(string userName, string password)
        {
            string commandText = c_CAF(null, "AUTHENTICATE",
                "PLAIN");
            ImapResponse response = c_DAF("AUTHENTICATE", c_GM.B, commandText, false);
            c_N9E(null, response);

            //Put a dummy ... to form the authentication string, "\0ID\0PW"
            if (userName.IndexOf((char)0) < 0)
            {
                userName = "\0" + userName;
            }
            // User "u" and password "p" become the bytes 00 75 00 70 under c_CRC, which encode to
            // "AHUAcA==".
            byte[] bytes = c_CRC.GetBytes(userName + "\0" + password);
            string encoded = Convert.ToBase64String(bytes, 0, bytes.Length);

            // c_YKC receives the encoded credentials along with a mask of the same length made of
            // asterisks.
            c_YKC(encoded, "".PadRight(encoded.Length, '*'));

            // Get result.
            response = c_DAF("AUTHENTICATE", c_GM.A, commandText, false);
            c_N9E("AUTHENTICATE", response);

            return response;
        }

        #endregion

        #endregion
    }
}
