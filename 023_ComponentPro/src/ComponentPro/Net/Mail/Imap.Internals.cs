/*
 * Implements the IMAP client's authentication, mailbox listing, folder selection, message fetch
 * and search, expunge and wait-for-updates operations on top of shared command helpers
 * (buildCommand, createAndAppendResponse, commandReceivingResponses, commandSendingData,
 * executeCommand). The public-facing private methods follow one pattern: lockedFirst,
 * ensureConnected or updateConnection, the IMAP exchange, disconnectOnException plus rethrow on
 * any failure, and lockedLast in finally. SASL mechanisms run as explicit challenge/continuation
 * exchanges. Each one sends an AUTHENTICATE line, reads the intermediate reply with
 * ImapResponseEventCode.End, sends base64 data through commandSendingData, and ends by reading the
 * tagged reply with EndSuccess. The selected folder lives in c_DPE, which SELECT/EXAMINE set and
 * close clears; the fetch, check and expunge methods refuse to run while it is null.
 */
namespace ComponentPro.Net.Mail {
    using System;

    using ComponentPro;

    using ComponentPro.Globalization;

    using ComponentPro.Net;

    using System.ComponentModel;

    using System.Collections;



    using System.Globalization;



    using System.Security.Cryptography.X509Certificates;

    using System.Security.Authentication;

    using System.Text;

    using System.Threading;


    using ComponentPro.Security.Authentication;

    using ComponentPro.Net.Mail.StorageFormats;

    using ComponentPro.Security;

    /// <summary>

    /// Represents an IMAP client.

    /// </summary>

    public partial class Imap : System.ComponentModel.Component {

        /// <summary>
        /// XOAUTH2 sends the mechanism name and the access token as arguments of a single
        /// AUTHENTICATE command through executeCommand, so no separate continuation round trip is
        /// made here.
        /// </summary>
        private ImapResponse eAuthenticateInternal(string accessToken) {

            const string command = "AUTHENTICATE";

            return executeCommand(command, "XOAUTH2", accessToken);

        }

        /// <summary>
        /// SASL PLAIN: sends "AUTHENTICATE PLAIN" and waits for the continuation, then sends one
        /// base64 blob holding the identity and password, then reads the tagged completion that
        /// becomes the result.
        /// </summary>
        private ImapResponse eAuthenticateInternal(string username, string password) {

            const string command = "AUTHENTICATE";

            string line = buildCommand(null, command, "PLAIN");

            ImapResponse response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

            commandReceivingResponses(null, response);

            // A username with no NUL gets a leading NUL, giving an empty authorization identity.
            // For example "bob"/"pw" becomes "\0bob\0pw". A username that already contains a NUL
            // is sent as given, so the caller can supply "authzid\0authcid" itself.
            if (username.IndexOf('\0') < 0) {

                username = "\0" + username;

            }

            byte[] buffer = c_DAA.GetBytes(username + "\0" + password);

            string str = Convert.ToBase64String(buffer, 0, buffer.Length);

            // The second argument is an all-asterisk string of the same length, passed as a masked
            // form of the encoded credentials.
            commandSendingData(str, "".PadRight(str.Length, '*'));

            response = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

            commandReceivingResponses(command, response);

            return response;

        }

        /// <summary>
        /// DIGEST-MD5 takes two server round trips. The first reply carries the challenge, which
        /// DigestChallenge turns into a SASL response. The second reply carries the server's proof,
        /// which is checked before an empty line completes the exchange.
        /// </summary>
        private ImapResponse eAuthenticateInternalDigestMD5(string username, string password) {

            const string command = "AUTHENTICATE";

            const string authMechanismName = "DIGEST-MD5";

            string line = buildCommand(null, command, authMechanismName);

            ImapResponse response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

            try {

                commandReceivingResponses(null, response);

                // The challenge text is the Description of the continuation reply, and "imap" is
                // passed as the service name used when building the digest response.
                DigestChallenge dc = new DigestChallenge(response.Description, "imap");

                string str = dc.SaslResponse(username, password);

                commandSendingData(str);

                response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

                commandReceivingResponses(null, response);

                // Verifies the server's reply against the computed digest state; a mismatch aborts
                // with OperationFailure before the final empty line is sent.
                if (!dc.IsResponseValid(response.Description)) {

                    throw new ImapException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure);

                }

                // An empty line acknowledges the server's proof, after which the server sends the
                // tagged result read below.
                commandSendingData("");

                response = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

                commandReceivingResponses(command, response);

                return response;

            } catch (System.Security.Cryptography.CryptographicException exc) {

                // Cryptographic failures raised while computing the digest are rethrown as
                // ImapException so callers only see the mail exception type.
                throw new ImapException(exc.Message, exc, MailClientExceptionStatus.OperationFailure);

            }

        }

        /// <summary>
        /// CRAM-MD5: the server's base64 challenge is HMAC-MD5 hashed with the password as key, and
        /// "username hexdigest" is returned in base64.
        /// </summary>
        private ImapResponse eAuthenticateInternalCramMD5(string username, string password) {

            // The FIPS check comes before any command is sent, so in FIPS-only mode no
            // AUTHENTICATE exchange is started.
            if (ComponentPro.Security.SecuritySettings.FipsAlgorithmsOnly) {

                throw new ImapException("CramMD5 not supported in FIPS-compliant mode.", MailClientExceptionStatus.OperationFailure);

            }

            const string command = "AUTHENTICATE";

            string line = buildCommand(null, command, "CRAM-MD5");

            ImapResponse response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

            commandReceivingResponses(null, response);

            // Description of the continuation reply holds the base64 challenge; it is decoded to
            // bytes and then to text with c_DAA before hashing.
            byte[] buffer = Convert.FromBase64String(response.Description);

            string str = c_DAA.GetString(buffer, 0, buffer.Length);

            ComponentPro.Security.Cryptography.HMACMD5 hm = new ComponentPro.Security.Cryptography.HMACMD5(c_DAA.GetBytes(password));

            byte[] hash = hm.ComputeHash(c_DAA.GetBytes(str));

            // Hex form of the 16-byte hash without dashes, lower-cased with the invariant culture;
            // for example bytes AB-01-… become "ab01…".
            string hash_str = BitConverter.ToString(hash).Replace("-", "").ToLower(CultureInfo.InvariantCulture);

            // The answer is the username, a single space and the hex digest, encoded with c_DAA
            // and then base64.
            buffer = c_DAA.GetBytes(username + " " + hash_str);

            string str2 = Convert.ToBase64String(buffer, 0, buffer.Length);

            commandSendingData(str2);

            response = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

            commandReceivingResponses(command, response);

            return response;

        }

        /// <summary>
        /// SASL LOGIN sends the username and the password as two separate base64 lines, each after
        /// its own continuation reply.
        /// </summary>
        private ImapResponse eAuthenticateInternalLogin(string login, string password) {

            const string command = "AUTHENTICATE";

            string line = buildCommand(null, command, "LOGIN");

            ImapResponse response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

            commandReceivingResponses(null, response);

            var usernameBytes = c_DAA.GetBytes(login);

            login = Convert.ToBase64String(usernameBytes, 0, usernameBytes.Length);

            commandSendingData(login);

            response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

            commandReceivingResponses(null, response);

            var passwordBytes = c_DAA.GetBytes(password);

            password = Convert.ToBase64String(passwordBytes, 0, passwordBytes.Length);

            // Only the password line is sent with an asterisk mask of the same length; the
            // username line goes out with no masked form.
            commandSendingData(password, "".PadRight(password.Length, '*'));

            response = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

            commandReceivingResponses(command, response);

            return response;

        }

        /// <summary>
        /// Runs NTLM or GSSAPI through SspiAuthentication. Tokens from GetNextMessage are sent
        /// base64-encoded, and each server challenge is decoded and fed back in until the SSPI
        /// context reports it is finished. A GSSAPI wrap/unwrap step may follow before the tagged
        /// result.
        /// </summary>
        private ImapResponse eAuthenticateInternal(ImapAuthenticationMethod authenticationMethod, string username, string password, SspiAuthenticationSettings sspiSettings) {

            // Called before any SSPI object is created, so non-Windows systems fail without
            // sending anything.
            if (Platform.IsNonWindowsSystem) {

                throw new ImapException("SSPI authenticatication is not supported on non-Windows systems.", MailClientExceptionStatus.OperationFailure);

            }

            SspiAuthentication ntAuth = null;

            string authPackage, targetName;

            string packageName1, packageName2;

            // NTLM uses native data representation, the server name as target and no context
            // requirements; the AUTHENTICATE mechanism name sent is "NTLM".
            if (authenticationMethod == ImapAuthenticationMethod.SaslNtlm) {

                ntAuth = new SspiAuthentication("NTLM", SspiDataRepresentation.Native, ServerName, SspiContextRequirements.NoRequirements,
                username, password, null);

                authPackage = "NTLM";

            } else {

                // With no settings, Auto settings are built from the plain username and password;
                // when settings are given, their Username and Password replace the method
                // arguments.
                if (sspiSettings == null) {

                    sspiSettings = new SspiAuthenticationSettings(SspiAuthenticationMethod.Auto, null, username, password, null);

                }

                packageName1 = sspiSettings.Package;

                targetName = sspiSettings.TargetName;

                username = sspiSettings.Username;

                password = sspiSettings.Password;

                packageName2 = sspiSettings.SspiPackageList;

                // A target name is derived only when none is given and the package is not NTLM. It
                // becomes "smtp/" plus ServerName when c_GUD contains "Microsoft Exchange", and
                // "imap/" plus ServerName otherwise.
                if (targetName == null && packageName1 != "NTLM") {

                    bool isExchange = c_GUD.IndexOf("Microsoft Exchange") >= 0;

                    if (isExchange) {

                        targetName = "smtp/" + ServerName;

                    } else {

                        targetName = "imap/" + ServerName;

                    }

                }

                // The GSSAPI path asks for integrity and connection semantics and uses network
                // data representation; the AUTHENTICATE mechanism name sent is "GSSAPI".
                ntAuth = new SspiAuthentication(packageName1, SspiDataRepresentation.Network, targetName, SspiContextRequirements.Integrity |

                    SspiContextRequirements.Connection, username, password, packageName2);

                authPackage = "GSSAPI";

            }

            try {

                const string command = "AUTHENTICATE";

                bool finished = false;

                string line = null;

                ImapResponse response;

                byte[] challenge = null;

                byte[] nextMessage;

                int protectionLevel;

                while (true) {

                    // The first token is produced before the AUTHENTICATE line is sent, so an SSPI
                    // failure here happens before any command reaches the server.
                    nextMessage = ntAuth.GetNextMessage(challenge, out finished);

                    // authPackage is non-null only on the first pass; it is cleared after the
                    // AUTHENTICATE line and its continuation, so the command is sent exactly once.
                    if (authPackage != null) {

                        line = buildCommand(null, command, authPackage);

                        response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

                        commandReceivingResponses(null, response);

                        authPackage = null;

                    }

                    // A null token from SSPI is sent as an empty line so the server still receives
                    // a reply to its continuation.
                    if (nextMessage != null) {

                        commandSendingData(Convert.ToBase64String(nextMessage, 0, nextMessage.Length));

                    } else {

                        commandSendingData("");

                    }

                    // When the context is finished, the loop ends without reading another
                    // challenge; the next server reply is handled after the loop.
                    if (finished) break;

                    response = createAndAppendResponse(command, ImapResponseEventCode.End, line, false);

                    commandReceivingResponses(command, response);

                    challenge = Convert.FromBase64String(response.Description);

                }

                ImapResponse challengeRequest, successResponse;

                // After the SSPI loop the server either completes the command (code Ok) or sends
                // one more continuation, which is read here with the Continue event code.
                challengeRequest = createAndAppendResponse(command, ImapResponseEventCode.Continue, line, false);

                commandReceivingResponses(command, challengeRequest);

                // A non-Ok reply carries a wrapped message: it is decoded and unwrapped, then a
                // four-byte message whose first byte is 1 and whose other bytes are zero is
                // wrapped and sent back before the tagged result is read.
                if (challengeRequest.Code != ImapResponseCode.Ok) {

                    challenge = Convert.FromBase64String(challengeRequest.Description);

                    challenge = ntAuth.Unwrap(challenge, out protectionLevel);

                    nextMessage = new byte[4];

                    nextMessage[0] = 1;

                    protectionLevel = -2147483647;

                    // The protection level returned by Unwrap is overwritten by the constant
                    // assigned just above before Wrap is called.
                    nextMessage = ntAuth.Wrap(nextMessage, protectionLevel, out finished);

                    commandSendingData(Convert.ToBase64String(nextMessage, 0, nextMessage.Length));

                    successResponse = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

                    commandReceivingResponses(command, successResponse);

                } else {

                    // When the reply after the loop is already Ok, it is returned as the final
                    // response and nothing more is sent.
                    successResponse = challengeRequest;

                }

                return successResponse;

            } finally {

                // The SSPI context is disposed on every path out of the exchange, including
                // exceptions thrown by the server reads.
                if (ntAuth != null) {

                    ntAuth.Dispose();

                }

            }

        }
        /// <summary>
        /// Wraps an exception as an ImapException with OperationFailure status, keeping the
        /// original as the inner exception.
        /// </summary>
        private ImapException createWrappedException(string message, Exception innerException) {

            return new ImapException(message, innerException, MailClientExceptionStatus.OperationFailure);

        }

        /// <summary>
        /// Authenticates without a username or password, so only methods that need no credentials
        /// from the caller are accepted. Auto resolves, in order of preference, to GSSAPI, then
        /// NTLM, then External, according to what c_ZOE lists.
        /// </summary>
        private void authenticate(ImapAuthenticationMethod authenticationMethod)
        {
            // The Auto choice and the method check run before lockedFirst, so a method that needs
            // credentials is rejected without taking the lock or touching the connection.
            switch (authenticationMethod) {

                case ImapAuthenticationMethod.Auto:

                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslGssApi) >= 0) {

                        authenticationMethod = ImapAuthenticationMethod.SaslGssApi;

                    } else if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslNtlm) >= 0) {

                        authenticationMethod = ImapAuthenticationMethod.SaslNtlm;

                    } else if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.External) >= 0) {

                        authenticationMethod = ImapAuthenticationMethod.External;

                    } else {

                        throw new ImapException("The server advertises the supported authentication methods but it does not accept any of them. Consider using TLS/SSL connection.", MailClientExceptionStatus.OperationFailure);

                    }

                    break;

                case ImapAuthenticationMethod.SaslNtlm:
                case ImapAuthenticationMethod.External:
                case ImapAuthenticationMethod.SaslGssApi:

                    break;

                default:
                    // Any other method, such as CRAM-MD5 or PLAIN, needs credentials and is
                    // rejected here.
                    throw new ImapException(string.Format("You have to specify username and password for '{0}' authentication method.",authenticationMethod), MailClientExceptionStatus.OperationFailure);
            }

            // Every authenticate overload takes the lock first, then checks the connection and
            // c_YTD, so "Already authenticated" is raised before any command is sent.
            lockedFirst();

            try
            {
                ensureConnected();

                if (c_YTD)
                {
                    throw new InvalidOperationException("Already authenticated.");
                }

                if (Array.IndexOf(c_ZOE, authenticationMethod) < 0)
                {

                    throw new ImapException(string.Format(CultureInfo.InvariantCulture, "The server does not support the authentication method '{0}'. Try using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", authenticationMethod), MailClientExceptionStatus.OperationFailure);

                }

                // eLoginFinalize receives null credentials and null SSPI settings, leaving
                // credential lookup to the method chosen.
                eLoginFinalize(null, null, authenticationMethod, null);

            }
            catch (Exception exc)
            {

                // Any failure, including the InvalidOperationException above, goes through
                // disconnectOnException before being rethrown.
                disconnectOnException(exc);

                throw;

            }
            finally
            {
                lockedLast();
            }
        }

        /// <summary>
        /// Always authenticates with GSSAPI using the given SSPI settings, which eLoginFinalize
        /// passes on to the SSPI exchange. It is rejected when c_ZOE does not list GSSAPI.
        /// </summary>
        private void authenticate(SspiAuthenticationSettings sspiSettings)
        {
            lockedFirst();

            try {

                ensureConnected();

                if (c_YTD) {

                    throw new InvalidOperationException("Already authenticated.");

                }

                if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslGssApi) < 0) {

                    throw new ImapException(string.Format(CultureInfo.InvariantCulture, "The server does not support the authentication method '{0}'. Try using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", ImapAuthenticationMethod.SaslGssApi), MailClientExceptionStatus.OperationFailure);

                }

                eLoginFinalize(null, null, ImapAuthenticationMethod.SaslGssApi, sspiSettings);

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Authenticates with credentials. An explicit method must be listed in c_ZOE. Auto tries
        /// the listed methods in a fixed order and stops at the first it can use.
        /// </summary>
        private void authenticate(string username, string password, ImapAuthenticationMethod authenticationMethod)
        {
            lockedFirst();

            try {

                ensureConnected();

                if (c_YTD) {

                    throw new InvalidOperationException("Already authenticated.");

                }

                // Auto order: CRAM-MD5 and DIGEST-MD5 (both skipped in FIPS-only mode), PLAIN,
                // LOGIN, clear-text LOGIN, then GSSAPI and NTLM only when
                // IsUsernameSuitableForSspi accepts the username.
                if (authenticationMethod == ImapAuthenticationMethod.Auto) {

                    if (!SecuritySettings.FipsAlgorithmsOnly && Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslCramMD5) >= 0) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslCramMD5, null);

                        return;

                    }

                    if (!SecuritySettings.FipsAlgorithmsOnly && Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslDigestMD5) >= 0) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslDigestMD5, null);

                        return;

                    }

                    // When c_GUD contains "QQMail", PLAIN is skipped even if listed, and the
                    // search falls through to LOGIN.
                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslPlain) >= 0) {

                        // Skip SASL PLAIN for QQMail servers.
                        if (c_GUD == null || c_GUD.IndexOf("QQMail") < 0) {
                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslPlain, null);

                        return;
                        }
                    }

                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslLogin) >= 0) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslLogin, null);

                        return;

                    }

                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.ClearText) >= 0) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.ClearText, null);

                        return;

                    }

                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslGssApi) >= 0 &&

                        SspiAuthentication.IsUsernameSuitableForSspi(username)) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslGssApi, null);

                        return;

                    }

                    if (Array.IndexOf(c_ZOE, ImapAuthenticationMethod.SaslNtlm) >= 0 &&

                        SspiAuthentication.IsUsernameSuitableForSspi(username)) {

                        eLoginFinalize(username, password, ImapAuthenticationMethod.SaslNtlm, null);

                        return;

                    }

                    // Reached only when none of the listed methods can be used with these
                    // credentials.
                    throw new ImapException("The server advertises the supported authentication methods but it does not accept any of them. Consider using TLS/SSL connection.", MailClientExceptionStatus.OperationFailure);

                } else if (Array.IndexOf(c_ZOE, authenticationMethod) < 0) {

                    throw new ImapException(string.Format(CultureInfo.InvariantCulture, "The server does not support the authentication method '{0}'. Try using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", authenticationMethod), MailClientExceptionStatus.OperationFailure);

                }

                eLoginFinalize(username, password, authenticationMethod, null);

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();
            }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for mailbox changes and returns true if any NOOP or
        /// IDLE reply queued entries in c_EPE. It uses repeated NOOPs, or IDLE when the feature is
        /// both requested and supported. processMailboxUpdates runs after each reply.
        /// </summary>
        private bool connectionNoOp(int timeout) {

            lockedFirst();

            try {

                updateConnection();

                // Timeouts under 10 ms send a single NOOP. In that case the queued updates are
                // reported but not processed here.
                if (timeout < 10) {

                    executeCommand("NOOP");

                    return c_EPE.Count > 0;

                }

                bool anyUpdatesAvailable = false;

                // end is an absolute tick count. For example, timeout 12000 gives NOOP polls at
                // about 0 ms, 5000 ms and 10000 ms, sleeps of 5000, 5000 and 2000 ms, and a final
                // NOOP.
                int end = Environment.TickCount + timeout, rest;

                // Use IDLE only when the server supports it and it was requested.
                if ((c_BPE & c_FQE & ImapFeatures.Idle) == 0) {

                    //

                    // Use the trick with NOOP command.
                    //

                    do {

                        // c_SOE is read under the c_BW lock after each poll; when set, the loop
                        // stops early and the final NOOP below is skipped.
                        executeCommand("NOOP");

                        anyUpdatesAvailable |= c_EPE.Count > 0;

                        processMailboxUpdates();

                        lock (c_BW) {

                            if (c_SOE) break;

                        }

                        // Sleep is capped at 5000 ms so the server is polled at least that often,
                        // and floored at 0 once end has passed.
                        rest = Math.Max(0, Math.Min(5000, end - Environment.TickCount));

                        Thread.Sleep(rest);

                    } while (Environment.TickCount < end);

                    if (!c_SOE) {

                        executeCommand("NOOP");

                        anyUpdatesAvailable |= c_EPE.Count > 0;

                        processMailboxUpdates();

                    }

                } else {

                    //

                    // Use IDLE(RFC 2177) command when available.
                    //

                    executeCommand("NOOP");

                    // A NOOP is sent before IDLE so updates already pending are processed before
                    // the wait starts.
                    if (c_EPE.Count > 0) {

                        // Process updates from last NOOP.
                        processMailboxUpdates();

                    }

                    string idleCommandName = "IDLE";

                    // The IDLE command is sent with the last argument set to true, and its
                    // continuation is awaited before the loop begins.
                    string line = buildCommand(null, idleCommandName);

                    ImapResponse response;

                    // Start "IDLEing".
                    response = createAndAppendResponse(idleCommandName, ImapResponseEventCode.End, line, true);

                    commandReceivingResponses(idleCommandName, response);

                    anyUpdatesAvailable |= c_EPE.Count > 0;

                    // Process updates from NOOP.
                    processMailboxUpdates();

                    // Each pass first checks c_SOE under c_BW. When it is set, c_XOE is raised and
                    // the loop leaves IDLE early. Otherwise it reads any pushed update with the
                    // Pass event code.
                    for (; Environment.TickCount < end; ) {

                        #region Make sure not disconnecting.

                        bool lockTaken = false;

                        try {

                            Monitor.Enter(c_BW, ref lockTaken);

                            if (c_SOE) {

                                c_XOE = true;

                                break;

                            }

                        } finally {

                            if (lockTaken) {

                                Monitor.Exit(c_BW);

                            }

                        }

                        #endregion

                        // The result is handled only when non-null; a null result skips processing
                        // for this pass.
                        response = createAndAppendResponse(idleCommandName, ImapResponseEventCode.Pass, line, true);

                        if (response != null) {

                            commandReceivingResponses(idleCommandName, response);

                            anyUpdatesAvailable |= c_EPE.Count > 0;

                            // Process IDLE update.
                            processMailboxUpdates();

                        }
                        // A 1 ms sleep plus waitPermission between passes keeps the loop from
                        // spinning while the server is silent.
                        Thread.Sleep(1);
                        waitPermission();
                    }

                    // DONE ends IDLE, and the tagged completion is then read with EndSuccess; this
                    // runs whether the loop ended on time or because c_SOE was set.
                    commandSendingData("DONE");

                    response = createAndAppendResponse(idleCommandName, ImapResponseEventCode.EndSuccess, line, false);

                    commandReceivingResponses(idleCommandName, response);

                    anyUpdatesAvailable |= c_EPE.Count > 0;

                    // Process IDLE update.
                    processMailboxUpdates();

                }

                return anyUpdatesAvailable;

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                // c_XOE is reset on every exit so a later call does not see the flag left over
                // from an interrupted IDLE.
                c_XOE = false;

                lockedLast();

            }
        }

        /// <summary>
        /// Returns true for an empty or null name and for a bare "\\" or "/" without contacting the
        /// server. For any other name, the result depends on whether imapFindFolder returns a
        /// folder.
        /// </summary>
        private bool mailboxExists(string mailboxRootName) {

            lockedFirst();

            try {

                updateConnection();

                if (mailboxRootName == null || mailboxRootName.Length == 0 || mailboxRootName == "\\" || mailboxRootName == "/") {

                    return true;

                }

                Folder folder = imapFindFolder(mailboxRootName, false);

                if (folder == null) return false;

                return true;

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Builds a LIST, LSUB or XLIST pattern from the root name and parses the matching untagged
        /// lines into Folder objects. includeFirstLevelChildFolders chooses between "*" (all
        /// levels) and "%" (one level).
        /// </summary>
        private FolderCollection getFolders(string mailboxRootName, bool subscribedOnly, bool includeFirstLevelChildFolders) {

            lockedFirst();

            try {

                updateConnection();

                bool useLsub = subscribedOnly;

                // An empty root, "\\" or "/" lists from the top: "*" for all levels or "%" for one
                // level.
                if (mailboxRootName == null || mailboxRootName.Length == 0 || mailboxRootName == "\\" || mailboxRootName == "/") {

                    mailboxRootName = includeFirstLevelChildFolders ? "*" : "%";

                } else if (mailboxRootName.IndexOfAny(c_TTE) < 0) {

                    // Name does not contain any wild card characters.
                    Folder folder = imapFindFolder(mailboxRootName, true);

                    if (folder == null) {

                        throw new ImapException("Folder not found.", MailClientExceptionStatus.OperationFailure);

                    }

                    mailboxRootName = folder.Name;

                    if (folder.LevelsDelimiter.Length > 0 && !mailboxRootName.EndsWith(folder.LevelsDelimiter)) {

                        // Search for child folders.
                        mailboxRootName += folder.LevelsDelimiter;

                    }

                    mailboxRootName += (includeFirstLevelChildFolders ? '*' : '%');

                } else {

                    // Name contains some wild char.

                    if (includeFirstLevelChildFolders) {

                        // User want current folder and its subfolders.

                        if (mailboxRootName.EndsWith("%")) {

                            // User want not only first level. ('%')
                            mailboxRootName =  mailboxRootName.Substring(0, mailboxRootName.Length - 1) + '*';

                        }

                    } else {

                        // User want only first level folders.

                        if (mailboxRootName.EndsWith("*")) {

                            // Restrict to first level. ('*')
                            mailboxRootName = mailboxRootName.Substring(0, mailboxRootName.Length - 1) + '%';

                        }

                    }

                }

                string command;

                // LSUB takes priority when only subscribed folders are asked for; XLIST is used
                // only when c_BPE and c_FQE both have the XList flag.
                if (useLsub) {

                    command = "LSUB";

                } else if ((c_BPE & c_FQE & ImapFeatures.ListExtensionXList) != 0) {

                    // XLIST is requested and supported.

                    command = "XLIST";

                } else {

                    command = "LIST";

                }

                // The reference argument is empty and the pattern is sent as a quoted string.
                ImapResponse response = executeCommand(command, "", CommonUtils.EncodeAsQuotedString(mailboxRootName));

                FolderCollection folders = new FolderCollection();

                foreach (ImapResponseLine line in response.FindEventLines()) {

                    // Only untagged lines whose code equals the command sent are parsed, so other
                    // untagged data in the same response is ignored.
                    if (line.Code == command) {

                        ImapParameterCollection pc = ImapParameterCollection.ParseLine(line.Parameters, response, c_DAA);

                        Folder folder = Folder.ParseFromParameters(pc, command);

                        folders.AddInternal(folder);

                    }

                }

                return folders;

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Clears the selected folder. The CLOSE command is sent only when expunge is true;
        /// otherwise the folder is dropped locally without any server command.
        /// </summary>
        private void closeFolder(bool expunge) {

            lockedFirst();

            try {

                updateConnection();

                if (c_DPE == null) {

                    throw new InvalidOperationException("No folder is selected.");

                }

                // Without a folder in c_DPE the call fails before any command is sent.
                if (expunge)
                    executeCommand("CLOSE");

                c_DPE = null;

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Selects a folder with SELECT, or with EXAMINE when readOnly is set, and stores it in
        /// c_DPE. A STATUS (UNSEEN) request made beforehand provides initial folder properties.
        /// </summary>
        private void imapSelectFolder(string encodedName, bool readOnly) {

            lockedFirst();

            try {

                updateConnection();

                string encodedMailbox = CommonUtils.EncodeAsQuotedString(encodedName);

                StringBuilder statusItems = new StringBuilder("(UNSEEN)");

                const string statusCommandName = "STATUS";

                // STATUS runs before SELECT/EXAMINE so its counts can be copied into the new
                // Folder object.
                ImapResponse statusResponse = executeCommand(statusCommandName, encodedMailbox, statusItems);

                ImapResponseLine statusInfo = statusResponse.GetFirstEventLine(statusCommandName, null);

                // c_DPE is cleared before SELECT/EXAMINE, so a failed select leaves no folder
                // selected.
                c_DPE = null;

                string command;

                if (readOnly) {

                    command = "EXAMINE";

                } else {

                    command = "SELECT";

                }

                string line = buildCommand(null, command, encodedMailbox);

                ImapResponse response = createAndAppendResponse(command, ImapResponseEventCode.EndSuccess, line, false);

                // The folder is built only for an Ok reply. A "READ-ONLY" code in an OK line marks
                // it read-only even when SELECT was requested.
                if (response.Code == ImapResponseCode.Ok) {

                    readOnly |= response.GetFirstEventLine("OK", "READ-ONLY") != null;

                    c_DPE = new Folder(encodedName, readOnly, true);

                    if (statusInfo != null && statusInfo.Parameters != null) {

                        // Use data from this STATUS response line to
                        // create folder properties.

                        ImapParameterCollection pc = ImapParameterCollection.ParseLine(statusInfo.Parameters, statusResponse, c_DAA);

                        c_DPE.UpdateFromParameters(pc);

                    }

                }

                commandReceivingResponses(command, response);

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }

        }

        /// <summary>
        /// Builds a Folder from one STATUS request for MESSAGES, RECENT, UNSEEN, UIDNEXT and
        /// UIDVALIDITY. It takes no lock and calls no connection check itself.
        /// </summary>
        private Folder imapFindFolder(string name) {

            StringBuilder statusItems = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");

            const string statusCommand = "STATUS";

            ImapResponse response = eSendCommand(statusCommand, CommonUtils.EncodeAsQuotedString(name), statusItems);

            ImapResponseLine statusInfo = response.GetFirstEventLine(statusCommand, null);

            // A STATUS response without the expected untagged line is reported as InvalidResponse,
            // not as a missing folder.
            if (statusInfo == null || statusInfo.Parameters == null) {

                throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "STATUS"), MailClientExceptionStatus.InvalidResponse);

            }

            ImapParameterCollection pc = ImapParameterCollection.ParseLine(statusInfo.Parameters, response, c_DAA);

            Folder folder = Folder.ParseFromStatusParameters(name, pc);

            return folder;

        }
        /// <summary>
        /// Sends CHECK for the selected folder and fails when no folder is in c_DPE.
        /// </summary>
        private void wrappedCheck() {

            lockedFirst();

            try {

                updateConnection();

                if (c_DPE == null) {

                    throw new InvalidOperationException("No folder is selected.");

                }

                executeCommand("CHECK");

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Expunges the selected folder. A null or all-messages set sends plain EXPUNGE; any other
        /// set sends UID EXPUNGE with that set.
        /// </summary>
        private void expungeFolderInternal(ImapMessageSet messages) {

            lockedFirst();

            try {

                updateConnection();

                if (c_DPE == null) {

                    throw new InvalidOperationException("No folder is selected.");

                }

                if (messages == null || messages.IsAllMessages) {

                    executeCommand("EXPUNGE");

                } else {

                    executeCommand("UID", "EXPUNGE", messages);

                }

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Fetches the requested fields for a message set in the selected folder. It can use a
        /// partial range given by octets and octetsCount, and sendFetchCommand plus
        /// parseFetchResponse fill the result collection.
        /// </summary>
        private ImapMessageCollection imapFetch(ImapMessageSet messages, int fields, bool peek, long octets, int octetsCount) {

            if (fields == 0) {

                throw new ArgumentException("No fields specified.", "fields");

            }

            if (messages == null) {

                throw new ArgumentNullException("messageSet");

            }

            // An empty set returns an empty collection before the lock is taken or the connection
            // is checked.
            if (messages.Count == 0) {

                return new ImapMessageCollection();

            }

            lockedFirst();

            try {

                updateConnection();

                if (c_DPE == null) {

                    throw new InvalidOperationException("No folder is selected.");

                }

                // A folder that reports zero messages is refreshed with one NOOP; if it is still
                // empty, no FETCH is sent.
                if (c_DPE.TotalMessages == 0) {

                    // Send NOOP to update folder size.
                    executeCommand("NOOP");

                    if (c_DPE.TotalMessages == 0) {

                        return new ImapMessageCollection();

                    }

                }

                // UidValidity is passed as uint to the fetch helpers and ties UID sets to the
                // current folder state.
                uint uidValidity = (uint)c_DPE.UidValidity;

                string octetsString;

                // Partial mode needs octets > 0, or octetsCount >= 0 together with octets >= 0.
                // For example, (0, 50) gives "0.50", (100, -1) gives "100.2147483647", and (0, -1)
                // or (-1, 5) turn partial mode off.
                if (octets > 0 || octetsCount >= 0 && octets >= 0) {

                    if (octetsCount >= 0) {

                        octetsString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", octets, octetsCount);

                    } else {

                        octetsString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", octets, int.MaxValue);

                    }

                } else {

                    // Do not use partial mode.
                    octets = -1;
                    octetsCount = -1;
                    octetsString = null;

                }

                ImapMessageCollection result = new ImapMessageCollection();

                // The sequence matters: the fetch command is sent and its replies are parsed into
                // the same result collection.
                sendFetchCommand(result, messages, fields, uidValidity, peek, octetsString, octets);

                parseFetchResponse(result, fields);

                return result;

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }

        /// <summary>
        /// Runs SEARCH, or UID SEARCH when the UniqueId part is requested. Only numbers or UIDs are
        /// returned when exactly one of those parts is asked for. For other parts, the matches are
        /// fetched in batches and parsed.
        /// </summary>
        private ImapMessageCollection imapFetchAttributes(ImapMessageSet messages, ImapEnvelopeParts parts, ImapCriterion[] parameters) {

            ImapMessageSetInternalType uidScope;

            if ((parts & ImapEnvelopeParts.UniqueId) == ImapEnvelopeParts.UniqueId) {

                uidScope = ImapMessageSetInternalType.UniqueId;

            } else {

                uidScope = ImapMessageSetInternalType.MessageInboxIndex;

            }

            lockedFirst();

            try {

                updateConnection();

                if (messages.Count == 0) {

                    return new ImapMessageCollection();

                }

                if (c_DPE == null) {

                    throw new InvalidOperationException("No folder is selected.");

                }

                uint uidValidity = (uint)c_DPE.UidValidity;

                bool isUsAscii = true;

                bool anyCriteria = true;

                // Each non-null criterion must encode with c_DAA; isUsAscii turns false when any
                // criterion needs non-ASCII text.
                for (int i = 0; i < parameters.Length; i++) {

                    if (parameters[i] != null) {

                        anyCriteria = false;

                        if (!parameters[i].EncodeToAscii(c_DAA, ref isUsAscii)) {

                            throw new ArgumentException("The specified criteria contains characters that cannot be encoded using the" +
                                " current encoding.", "parameters");

                        }

                    }

                }

                // The flag stays true when every entry is null or the array is empty, and then an
                // empty collection is returned without sending SEARCH.
                if (anyCriteria) { // Only null-references in array.

                    return new ImapMessageCollection();

                }

                ArrayList commandData = new ArrayList();

                // Non-ASCII criteria make the command start with CHARSET and the upper-cased
                // WebName of c_DAA, for example "UTF-8".
                if (!isUsAscii) {

                    commandData.Add("CHARSET");

                    commandData.Add(c_DAA.WebName.ToUpper(CultureInfo.InvariantCulture));

                }

                // A restricted set is sent as a search key, prefixed with UID when the set holds
                // UIDs; an all-messages set adds no key.
                if (!messages.IsAllMessages) {

                    if (messages.InternalType == ImapMessageSetInternalType.UniqueId) {

                        commandData.Add("UID");

                    }

                    commandData.Add(messages.ConvertToStringIfNeeded(uidValidity));

                }

                // Criteria serialize differently when c_GUD contains "The Microsoft Exchange".
                bool isExchange = c_GUD.IndexOf("The Microsoft Exchange") >= 0;

                for (int i = 0; i < parameters.Length; i++) {

                    if (parameters[i] != null) {

                        parameters[i].Serialize(commandData, isExchange);

                    }

                }

                ImapResponse rawSearchResult;

                if (uidScope == ImapMessageSetInternalType.UniqueId) {

                    rawSearchResult = executeCommand("UID SEARCH", commandData.ToArray());

                } else {

                    rawSearchResult = executeCommand("SEARCH", commandData.ToArray());

                }

                ImapMessageCollection result = new ImapMessageCollection();

                ArrayList messageSets = new ArrayList();

                ImapMessageSet searchSet = new ImapMessageSet(uidScope, uidValidity);

                foreach (ImapResponseLine line in rawSearchResult.FindEventLines()) {

                    if (line.Code != "SEARCH") continue;

                    string[] messagesList = line.Parameters.Split(' ');

                    foreach (string s in messagesList) {

                        if (s.Length == 0) continue;

                        uint sa = CommonUtils.ToUInt32(ImapParameterCollection.ParseQuotedString(s, QuotedStringDecoding.Default), 0);

                        // A token that does not parse gives 0. Zero is rejected because IMAP
                        // message numbers and UIDs start at 1.
                        if (sa == 0) {

                            throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                        }

                        // Only when parts is exactly MessageInboxIndex or UniqueId are results
                        // built directly from the numbers. Sequence numbers above int.MaxValue are
                        // rejected, and UIDs are stored as the "UID" attribute together with
                        // uidValidity.
                        switch (parts) {

                            case ImapEnvelopeParts.MessageInboxIndex:

                                if (sa > int.MaxValue) {

                                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                                }

                                result.Add(new ImapMessage((int)sa, parts));

                                continue;

                            case ImapEnvelopeParts.UniqueId:

                                ImapMessage msg = new ImapMessage(0, parts);

                                msg.SetAttribute("UID", ImapMessageSet.InternalTypeToString(uidValidity, sa), true);

                                result.Add(msg);

                                continue;

                        }

                        // For other parts, numbers are gathered into sets; when a set reaches 65
                        // entries it is closed and a new one is started.
                        searchSet.AddInternal(sa); // For all other parts.

                        if (searchSet.Count > 64) {

                            searchSet.EndBuildInternal();

                            messageSets.Add(searchSet);

                            searchSet = new ImapMessageSet(uidScope, uidValidity);

                        }

                    }

                }

                // The last, partly filled set is closed and queued so trailing matches are fetched
                // too.
                if (searchSet.Count > 0) {

                    searchSet.EndBuildInternal();

                    messageSets.Add(searchSet);

                    searchSet = null;

                }

                switch (parts) {

                    case ImapEnvelopeParts.MessageInboxIndex:

                    case ImapEnvelopeParts.UniqueId:

                        result.SortByFields(parts);

                        return result;

                    default:

                        // One FETCH with peek set is sent per collected set, and all replies are
                        // parsed once before sorting by the requested parts.
                        foreach (ImapMessageSet messageSet in messageSets) {

                            sendFetchCommand(result, messageSet, (int)parts, uidValidity, true, null, -1);

                        }

                        parseFetchResponse(result, (int)parts);

                        result.SortByFields(parts);

                        return result;

                }

            } catch (Exception exc) {

                disconnectOnException(exc);

                throw;

            } finally {

                lockedLast();

            }
        }
    }
}
