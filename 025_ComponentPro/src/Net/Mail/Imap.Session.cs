/*
 * Runs the connection and session side of an IMAP client: connecting, reading the greeting,
 * discovering capabilities, logging in with one of several SASL mechanisms, waiting for mailbox
 * updates, and copying or deleting messages and folders. ConnectSync tries each resolved address
 * and reads the greeting, then hands the capability text to Capability. Capability fills
 * _supportedExtensions and the _authTypes list, which the Authenticate* methods and feature checks
 * later read. The greeting also sets _SeldaniaInitializeProcessResponseProcessResponseConnectSync,
 * which changes how PLAIN, SSPI and OAuth behave. Public operations validate their arguments, take
 * Lock, check the _connected and _authenticated flags, send commands through Execute or
 * WriteCommand/ReadImapResponse, pass failures to ProcessException and Unlock in a finally block.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using ComponentPro.Diagnostics;
using ComponentPro.Resources;
using ComponentPro.Security;
using ComponentPro.Security.Authentication;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Connects to an email server whose mailboxes (folders) use the Internet Message Access Protocol (IMAP).
    /// 
    /// The service allows an email client to maintain active connections to email servers for extended periods of time because servers do not delete messages, like POP3 servers, after a client connects and requests these messages for download. IMAP is suitable in an environment where more than one email client thereat may access a server often.
    /// </summary>
    public partial class Imap : System.ComponentModel.Component, INetClient, IAsyncProvider, ComponentPro.Diagnostics.ITraceSource
    {
        /// <summary>
        /// Sets the per-instance defaults: tracing, the text encoding used for authentication
        /// strings and response parsing, and a fresh ImapConfig. The encoding is chosen before
        /// Initialize runs, so anything Initialize sets up already sees it.
        /// </summary>
        private void ConstructorInit()
        {
            // Uses the shared default trace listener manager, so log output goes to the same place
            // as other components until the caller replaces it.
            this.TraceListenerManager = ComponentPro.Diagnostics.XTrace.Default;

            // Maps the system's ANSI code page to a named charset. For example, code page 1250
            // gives "iso-8859-2" and 1251 gives "windows-1251". Any code page not listed falls
            // through to null.
            int codePage = ComponentPro.EncodingTools.Default.CodePage;
            string encodingName;
            switch (codePage)
            {
                case 874: encodingName = "iso-8859-11"; break;
                case 1250: encodingName = "iso-8859-2"; break;
                case 1251: encodingName = "windows-1251"; break;
                case 1252: encodingName = "windows-1252"; break;
                case 1253: encodingName = "iso-8859-7"; break;
                case 1254: encodingName = "iso-8859-9"; break;
                case 1255: encodingName = "iso-8859-8"; break;
                case 1256: encodingName = "utf-8"; break;
                case 1257: encodingName = "iso-8859-13"; break;
                case 1258: encodingName = "utf-8"; break;
                default: encodingName = null; break;
            }
            // When no mapping exists, the system default encoding is used unchanged. _encoding
            // therefore is never left null.
            if (encodingName != null)
            {
                _encoding = ComponentPro.EncodingTools.GetEncoding(encodingName);
            }
            else
            {
                _encoding = ComponentPro.EncodingTools.Default;
            }

            // Initialize runs before _settings is assigned, so any setting it needs has to come
            // from somewhere other than _settings.
            Initialize();

            // Creates the configuration object that CopyParameters later turns into SSL parameters
            // when the caller passes none.
            _settings = new ImapConfig();
        }

        /// <summary>
        /// Logs in with the plain LOGIN command, sending the user name and password as command
        /// arguments. The trace gets a hand-built message in which the password is replaced by
        /// asterisks. ProcessResponse raises the server's error if the tagged reply is not a
        /// success.
        /// </summary>
        private ImapResponse AuthenticateClearText(string userName, string password)
        {
            const string commandName = "LOGIN";
            // The log text is built separately so the real password is never written to the trace,
            // while the command itself still carries it.
            string logMessage = commandName + " " + userName + " **********";
            var command = this.WriteCommandExt(null, commandName, logMessage, userName, password);
            var response = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
            this.ProcessResponse(commandName, response);
            return response;
        }

        /// <summary>
        /// Sends AUTHENTICATE EXTERNAL with the authorization identity as the initial response.
        /// Credentials come from the TLS layer, not from this call.
        /// </summary>
        private ImapResponse AuthenticateExternal(string identity)
        {
            const string commandName = "AUTHENTICATE";
            // With no identity, the lone "=" is sent, which in SASL initial-response syntax means
            // an empty response. This asks the server to derive the identity from the client
            // certificate.
            if (identity == null)
            {
                return this.Execute(commandName, "EXTERNAL", "=");
            }
            return this.Execute(commandName, "EXTERNAL", identity);
        }

        /// <summary>
        /// Runs the AUTHENTICATE LOGIN exchange. It waits for a continuation, sends the Base64 user
        /// name, waits for a second continuation, sends the Base64 password, and then reads the
        /// tagged result. The server's prompt text is never checked, only that each step is a
        /// continuation.
        /// </summary>
        private ImapResponse AuthenticateLogin(string userName, string password)
        {
            const string commandName = "AUTHENTICATE";
            string command = this.WriteCommand(null, commandName, "LOGIN");
            ImapResponse response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
            this.ProcessResponse(commandName, response);
            // The user name is encoded with the instance encoding, not UTF-8. Non-ASCII names
            // therefore depend on the system code page chosen in ConstructorInit.
            byte[] inputBuffer = this._encoding.GetBytes(userName);
            userName = Convert.ToBase64String(inputBuffer, 0, inputBuffer.Length);
            this.WriteLine(userName);
            response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
            this.ProcessResponse(commandName, response);
            inputBuffer = this._encoding.GetBytes(password);
            password = Convert.ToBase64String(inputBuffer, 0, inputBuffer.Length);
            // The second argument is the text logged in place of the line, which keeps the Base64
            // password out of the trace.
            this.WriteLine(password, "**********");
            // After the password, a tagged command response is expected, not another continuation.
            // A failed login surfaces from ProcessResponse here.
            response = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
            this.ProcessResponse(commandName, response);
            return response;
        }

        /// <summary>
        /// Runs AUTHENTICATE CRAM-MD5. The server's continuation carries a Base64 challenge, which
        /// is decoded and fed to a generator keyed with the password. The reply is the user name, a
        /// space and the lowercase hex digest, Base64-encoded.
        /// </summary>
        private ImapResponse AuthenticateMD5Cram(string userName, string password)
        {
            // Refused up front when only FIPS algorithms are allowed, before anything is sent to
            // the server.
            if (SecuritySettings.FipsAlgorithmsOnly)
            {
                throw new ImapException("CramMD5 not supported in FIPS-compliant mode.", MailClientExceptionStatus.OperationFailed);
            }

            const string commandName = "AUTHENTICATE";
            string command = this.WriteCommand(null, commandName, "CRAM-MD5");
            ImapResponse response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
            this.ProcessResponse(commandName, response);
            // Description of the continuation response holds the Base64 challenge. A malformed
            // challenge throws FormatException from Convert here.
            byte[] inputBuffer = Convert.FromBase64String(response.Description);
            string text = _encoding.GetString(inputBuffer, 0, inputBuffer.Length);
            // The password bytes key the generator and the challenge bytes are its input. Both use
            // the instance encoding, so non-ASCII passwords depend on the system code page.
            var generator = new BKeyGenerator(_encoding.GetBytes(password));
            inputBuffer = generator.SeldaniaByte__Byte__(_encoding.GetBytes(text));

            // Turns the bytes into contiguous lowercase hex. For example, bytes 0x0A 0xFF give
            // "0A-FF" from BitConverter, then "0AFF", then "0aff".
            string digest = BitConverter.ToString(inputBuffer).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
            inputBuffer = this._encoding.GetBytes(userName + " " + digest);
            string outputLine = Convert.ToBase64String(inputBuffer, 0, inputBuffer.Length);
            this.WriteLine(outputLine);
            response = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
            this.ProcessResponse(commandName, response);
            return response;
        }

        /// <summary>
        /// Runs AUTHENTICATE DIGEST-MD5 in three round trips: challenge then digest response,
        /// server verification then empty line, then the tagged result. CryptographicException from
        /// the digest helper is rethrown as an ImapException with OperationFailed.
        /// </summary>
        private ImapResponse AuthenticateMD5Digest(string userName, string password)
        {
            ImapResponse result;
            try
            {
                const string commandName = "AUTHENTICATE";
                var command = this.WriteCommand(null, commandName, "DIGEST-MD5");
                var response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
                this.ProcessResponse(commandName, response);
                // The helper is built from the server challenge with service name "imap". It keeps
                // the values needed to check the server's reply later, so the same instance must
                // be used for CompareResponse.
                var digesHtest = new CryptMD5Digest(response.Description, "imap");
                var digestResponse = digesHtest.DigestMD5(userName, password);
                this.WriteLine(digestResponse);
                response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
                this.ProcessResponse(commandName, response);
                // Checks the server's second continuation against the expected value. If it does
                // not match, the exchange stops with an exception before the final empty line is
                // sent.
                if (!digesHtest.CompareResponse(response.Description))
                {
                    throw new ImapException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailed);
                }
                // The empty line acknowledges the server's verification step. Only after it does
                // the server send the tagged completion.
                this.WriteLine("");
                response = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
                this.ProcessResponse(commandName, response);
                result = response;
            }
            catch (System.Security.Cryptography.CryptographicException exception)
            {
                // Keeps the original cryptographic exception as the inner exception so callers can
                // see the underlying cause.
                throw new ImapException(exception.Message, exception, MailClientExceptionStatus.OperationFailed);
            }
            return result;
        }

        /// <summary>
        /// Sends AUTHENTICATE XOAUTH2 with the token as an initial response. A tagged reply means
        /// the login finished, whether it succeeded or failed, since ProcessResponse handles
        /// errors. A continuation instead carries an error payload, which is decoded and always
        /// ends in an exception.
        /// </summary>
        private ImapResponse AuthenticateOAuth(string token)
        {
            const string commandName = "AUTHENTICATE";
            object secureToken = token;
            // For one server flavor, the token is handed to WriteCommand as a StringBuilder rather
            // than a string. WriteCommand therefore receives a different argument type for that
            // server.
            if (_SeldaniaInitializeProcessResponseProcessResponseConnectSync == ImapResponseMsgType.const_5)
            {
                secureToken = new StringBuilder(token);
            }

            var command = this.WriteCommand(null, commandName, "XOAUTH2", secureToken);
            var response = this.ReadImapResponse(commandName, ImapResponseKind.CommandOrContinuation, command);
            this.ProcessResponse(commandName, response);
            // Either kind of reply is accepted here because XOAUTH2 servers report failure through
            // a continuation rather than a tagged NO.
            if (response.Kind == ImapResponseKind.Command)
            {
                return response;
            }

            string error;
            // Decodes the Base64 error payload. A null status means the payload could not be read,
            // so only the message text is reported as OperationFailed.
            var status = NetworkUtil.GetOAuthMessage(response.Description, out error);
            if (status == null)
            {
                throw new ImapException(error, MailClientExceptionStatus.OperationFailed);
            }
            // When a status was decoded, it is attached under the "OAuth" key in the exception's
            // Data. This lets callers inspect the server's OAuth error details.
            var exception = new ImapException(error, MailClientExceptionStatus.ProtocolError);
            exception.Data["OAuth"] = status;
            throw exception;
        }

        /// <summary>
        /// Runs AUTHENTICATE PLAIN. After the continuation it sends one Base64 line of
        /// authorization identity, NUL, authentication identity, NUL and password, always UTF-8
        /// encoded.
        /// </summary>
        private ImapResponse AuthenticatePlain(string userName, string password)
        {
            const string commandName = "AUTHENTICATE";
            string command = this.WriteCommand(null, commandName, "PLAIN");
            ImapResponse response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
            this.ProcessResponse(commandName, response);

            // A user name that already contains a NUL is treated as a ready-made "authzid NUL
            // authcid" pair and left untouched.
            if (userName.IndexOf('\0') < 0)
            {
                bool number = false;
                // For one server flavor, a name of the form "authcid/authzid" is split at the last
                // slash into the two identities. For example, "dom/alice/shared" has its first '/'
                // or '@' at index 3 and its last '/' at index 9. It becomes "shared" NUL
                // "dom/alice".
                if (_SeldaniaInitializeProcessResponseProcessResponseConnectSync == ImapResponseMsgType.const_2)
                {
                    int slashIndex = userName.IndexOfAny(new char[] { '/', '@' });
                    int lastSlashIndex = userName.LastIndexOf('/');
                    if (slashIndex >= 0 && slashIndex < lastSlashIndex)
                    {
                        // The split needs a separator before the last slash. A name with only one
                        // slash, such as "alice/shared", gives equal indexes and is not split.
                        userName = userName.Substring(lastSlashIndex + 1) + '\0' + userName.Substring(0, lastSlashIndex);
                        number = true;
                    }
                }

                // Without a split, an empty authorization identity is prepended, so the user name
                // acts only as the authentication identity.
                if (!number)
                {
                    userName = "\0" + userName;
                }
            }

            // The payload is always UTF-8, unlike the LOGIN and CRAM-MD5 paths, which use the
            // instance encoding.
            byte[] inputBuffer = Encoding.UTF8.GetBytes(userName + "\0" + password);
            string outputLine = Convert.ToBase64String(inputBuffer, 0, inputBuffer.Length);
            this.WriteLine(outputLine, "**********");
            response = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
            this.ProcessResponse(commandName, response);
            return response;
        }

        /// <summary>
        /// Runs NTLM or GSSAPI (Kerberos/Negotiate) through SSPI. Security tokens go back and forth
        /// in a loop until the SSPI context reports it is finished. For GSSAPI, the optional
        /// security-layer step follows. The SspiAuthentication object is disposed in the finally
        /// block whatever the outcome.
        /// </summary>
        private ImapResponse AuthenticateSspi(ImapAuthenticationMethod method, string userName, string password, GssApiProvider provider)
        {
            // Rejected on Mono before any network traffic or SSPI object is created.
            if (Common.IsMono)
            {
                throw new ImapException("SSPI authentication is not supported on non-Windows systems.", MailClientExceptionStatus.OperationFailed);
            }
            this.Log(TraceEventType.Verbose, LogCategory.Application, "Attempting {0} authentication.", method.ToString().ToUpper(CultureInfo.InvariantCulture));

            SspiAuthentication authentication = null;
            try
            {
                string initialResponseMechanism;
                string targetName;
                byte[] bytes;
                bool hasClientFinished;
                string domain;
                string commandName = null;
                string command = null;
                bytes = null;
                // NTLM uses the server name as the target and native data representation. The
                // AUTHENTICATE command names "NTLM".
                if (method == ImapAuthenticationMethod.Ntlm)
                {
                    authentication = new SspiAuthentication("NTLM", SspiTargetDataRepresentation.NativeDrep, this.ServerName, SspiContextRequirement.None, userName, password, null);
                    initialResponseMechanism = "NTLM";
                }
                else
                {
                    // Without a provider, a GSSAPI provider is built from the given credentials.
                    // From then on, user name, password and domain all come from the provider, so
                    // any provider passed in overrides the userName and password arguments.
                    if (provider == null)
                    {
                        provider = new GssApiProvider(SspiAuthenticationMethod.GssApi, null, userName, password, null);
                    }
                    initialResponseMechanism = provider.Mechanism;
                    targetName = provider.TargetName;
                    userName = provider.UserName;
                    password = provider.Password;
                    domain = provider.Domain;
                    // When no target name was given, a service principal name is built from the
                    // server name. It is "imap/" normally and "smtp/" for the server flavor
                    // detected from the greeting. For example, server "mail.example" gives
                    // "imap/mail.example".
                    if (targetName == null && initialResponseMechanism != "NTLM")
                    {
                        if (_SeldaniaInitializeProcessResponseProcessResponseConnectSync == ImapResponseMsgType.const_2)
                        {
                            targetName = "smtp/" + this.ServerName;
                        }
                        else
                        {
                            targetName = "imap/" + this.ServerName;
                        }
                    }
                    // The SSPI context uses the provider's own mechanism, but the IMAP command
                    // names "GSSAPI" whatever that mechanism is.
                    authentication = new SspiAuthentication(initialResponseMechanism, SspiTargetDataRepresentation.SecurityNetworkDrep, targetName, SspiContextRequirement.Connection | SspiContextRequirement.Integrity, userName, password, domain);
                    // From here, initialResponseMechanism holds only the name to send with
                    // AUTHENTICATE. It is cleared after the first round so the command goes out
                    // once.
                    initialResponseMechanism = "GSSAPI";
                }

                // Each round gets the next client token from the last server token; the first
                // round starts from null. On the first pass, AUTHENTICATE is sent and its
                // continuation read before the first token goes out, so the server never gets an
                // initial response inline.
                while (true)
                {
                    var outputMessage = authentication.GetNextMessage(bytes, out hasClientFinished);
                    // commandName and command are set only here. Later reads reuse them so
                    // responses match the AUTHENTICATE tag.
                    if (initialResponseMechanism != null)
                    {
                        commandName = "AUTHENTICATE";
                        command = this.WriteCommand(null, commandName, initialResponseMechanism);
                        var response = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
                        this.ProcessResponse(commandName, response);
                        initialResponseMechanism = null;
                    }

                    // An empty line is sent when SSPI has no token for this round, which keeps the
                    // exchange in step with the server's continuation.
                    if (outputMessage != null)
                    {
                        this.WriteLine(Convert.ToBase64String(outputMessage, 0, outputMessage.Length));
                    }
                    else
                    {
                        this.WriteLine("");
                    }

                    // Once the client context is complete, no more continuations are read in the
                    // loop. The next reply is handled below.
                    if (hasClientFinished)
                    {
                        break;
                    }

                    // Each server continuation holds the next Base64 token for GetNextMessage.
                    var responseContinuation = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command);
                    this.ProcessResponse(commandName, responseContinuation);
                    bytes = Convert.FromBase64String(responseContinuation.Description);
                }

                // Either a tagged result, which ends the login, or one more continuation may
                // follow. The continuation happens with GSSAPI when the server offers
                // security-layer negotiation.
                var response2 = this.ReadImapResponse(commandName, ImapResponseKind.CommandOrContinuation, command);
                this.ProcessResponse(commandName, response2);
                // The server's wrapped security-layer message is unwrapped. The client then
                // answers with a fixed 4-byte reply wrapped through the same context, and the
                // tagged result is read after it.
                if (response2.Kind != ImapResponseKind.Command)
                {
                    bytes = Convert.FromBase64String(response2.Description);
                    bytes = authentication.Unwrap(bytes, out int qualityOfProtection);
                    byte[] securityLayer = new byte[] { 1, 0, 0, 0 };
                    securityLayer = authentication.Wrap(securityLayer, -2147483647, out bool encrypted);
                    this.WriteLine(Convert.ToBase64String(securityLayer, 0, securityLayer.Length));
                    response2 = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
                    this.ProcessResponse(commandName, response2);
                }
                return response2;
            }
            finally
            {
                // authentication stays null if an exception occurs before it is created, for
                // example when provider creation fails, so the check keeps Dispose from running on
                // null.
                if (authentication != null)
                {
                    authentication.Dispose();
                }
            }
        }

        /// <summary>
        /// Records the server's capability string and derives the feature flags and login methods
        /// from it. A null argument means the greeting had no CAPABILITY response code, so the
        /// CAPABILITY command is issued instead. The results replace _extensions,
        /// _supportedExtensions, _authTypes and _authTypesCopy all at once.
        /// </summary>
        private void Capability(string extensions)
        {
            // Without a CAPABILITY untagged line carrying parameters, the server's answer is
            // treated as invalid rather than as "no extensions".
            if (extensions == null)
            {
                var response = this.Execute("CAPABILITY");
                var responseLine = response.FindFirstLine("CAPABILITY");
                if (responseLine == null || responseLine.Parameters == null)
                {
                    throw new ImapException(string.Format("Missing expected '{0}' response.", "CAPABILITY"), MailClientExceptionStatus.InvalidResponse);
                }
                extensions = responseLine.Parameters;
            }
            // _extensions must be stored before the GetExtensionInfo calls below, which look up
            // capability names in it.
            _extensions = extensions;

            ImapFeatures supportedExtensions = 0;
            if (GetExtensionInfo("UIDPLUS") != null)
            {
                supportedExtensions |= ImapFeatures.UniqueIdPlus;
            }
            if (GetExtensionInfo("IDLE") != null)
            {
                supportedExtensions |= ImapFeatures.Idle;
            }
            // LITERAL+ is passed with its plus escaped.
            if (GetExtensionInfo("LITERAL\\+") != null)
            {
                supportedExtensions |= ImapFeatures.LiteralPlus;
            }
            if (GetExtensionInfo("XLIST") != null)
            {
                supportedExtensions |= ImapFeatures.Xlist;
            }
            if (GetExtensionInfo("STARTTLS") != null)
            {
                supportedExtensions |= ImapFeatures.ExplicitSecurity;
            }
            ArrayList list = new ArrayList();
            // ClearText (LOGIN) is offered only when the server does not advertise LOGINDISABLED.
            // With LOGINDISABLED and no AUTH= capabilities, the method list ends up empty.
            if (GetExtensionInfo("LOGINDISABLED") != null)
            {
                _loginDisabled = true;
            }
            else
            {
                list.Add(ImapAuthenticationMethod.ClearText);
                _loginDisabled = false;
            }
            // Mechanisms are read from the AUTH capability entries. The order in which they are
            // added, not the server's order, decides their position in _authTypes.
            string authMechanisms = GetExtensionInfo("AUTH");
            if (authMechanisms != null)
            {
                // Padding with spaces and upper-casing turns each check into a whole-word match.
                // For example, "plain login" becomes " PLAIN LOGIN ", which matches " PLAIN " and
                // " LOGIN ", while a mechanism such as "XPLAIN" would not match " PLAIN ".
                authMechanisms = " " + authMechanisms.ToUpper(CultureInfo.InvariantCulture) + " ";
                if (authMechanisms.IndexOf(" CRAM-MD5 ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.CramMD5);
                }
                if (authMechanisms.IndexOf(" DIGEST-MD5 ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.DigestMD5);
                }
                if (authMechanisms.IndexOf(" PLAIN ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.Plain);
                }
                if (authMechanisms.IndexOf(" LOGIN ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.Login);
                }
                if (authMechanisms.IndexOf(" EXTERNAL ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.External);
                }
                if (!Common.IsMono || Common.IsMono)
                {
                    if (authMechanisms.IndexOf(" NTLM ") >= 0)
                    {
                        list.Add(ImapAuthenticationMethod.Ntlm);
                    }
                    if (authMechanisms.IndexOf(" GSSAPI ") >= 0)
                    {
                        list.Add(ImapAuthenticationMethod.GssApi);
                    }
                }
                if (authMechanisms.IndexOf(" XOAUTH2 ") >= 0)
                {
                    list.Add(ImapAuthenticationMethod.OAuth20);
                }
            }
            // Compression is flagged only when DEFLATE appears among the COMPRESS capability
            // values, using the same padded whole-word matching.
            string compression = GetExtensionInfo("COMPRESS");
            if (compression != null)
            {
                compression = " " + compression.ToUpper(CultureInfo.InvariantCulture) + " ";
                if (compression.IndexOf(" DEFLATE ") >= 0)
                {
                    supportedExtensions |= ImapFeatures.Compression;
                }
            }

            // These are supported flags only. Features are used only where they also appear in
            // _enabledExtensions, as the IDLE and UIDPLUS checks in this file show.
            _supportedExtensions = supportedExtensions;
            _authTypes = (ImapAuthenticationMethod[])list.ToArray(typeof(ImapAuthenticationMethod));
            // Keeps a separate copy of the method list, so the two arrays do not share storage.
            _authTypesCopy = (ImapAuthenticationMethod[])_authTypes.Clone();
            // A PREAUTH capability marks the session as already logged in, just as a PREAUTH
            // greeting does in ConnectSync.
            if (GetExtensionInfo("PREAUTH") != null)
            {
                this._authenticated = true;
            }
        }

        /// <summary>
        /// Guard for operations that need a logged-in session. It checks the connection first, so a
        /// disconnected client gets InvalidOperationException rather than LoginRequired.
        /// </summary>
        private void CheckAuthenticated()
        {
            CheckConnected();
            if (!_authenticated)
            {
                throw new ImapException("The operation cannot be performed before a successful login.", MailClientExceptionStatus.LoginRequired);
            }
        }

        /// <summary>
        /// Guard used before any command. _connected is set only at the end of a successful
        /// ConnectSync.
        /// </summary>
        private void CheckConnected()
        {
            if (!_connected)
            {
                throw new System.InvalidOperationException("Not connected to the server.");
            }
        }

        /// <summary>
        /// Checks to see if a connection is still open.
        /// </summary>
        /// <exception cref="ImapException">
        /// There is an error accessing the socket used for the connection.
        /// </exception>
        public void CheckSession()
        {
            // Asks the socket layer for a pending socket error. Native error 10054 is reported as
            // ConnectionClosed and any other error as SocketError. No exception means the check
            // found no error.
            System.Net.Sockets.SocketException exception = GetSessionStatusInner();
            if (exception != null)
            {
                int error = exception.NativeErrorCode;
                MailClientExceptionStatus exceptionStatus;
                if (error == 10054)
                {
                    exceptionStatus = MailClientExceptionStatus.ConnectionClosed;
                }
                else
                {
                    exceptionStatus = MailClientExceptionStatus.SocketError;
                }
                throw new ImapException(exception, exceptionStatus);
            }
        }

        /// <summary>
        /// Waits up to duration milliseconds for mailbox changes and returns whether any untagged
        /// notifications arrived. It holds the session lock for the whole wait, so no other command
        /// can run meanwhile. Without IDLE it polls with NOOP. With IDLE it enters IDLE, reads
        /// responses as they arrive, and ends with DONE. An abort request stops either loop early.
        /// </summary>
        private bool CheckForUpdatesSync(int duration)
        {
            this.Lock();
            try
            {
                this.CheckAuthenticated();
                // Durations under 10 ms do one NOOP and report whether it produced notifications.
                // In this path the notifications are not passed to ReportNotifications.
                if (duration < 10)
                {
                    this.Execute("NOOP");
                    return (this._notifications.Count > 0);
                }
                bool updated = false;
                // The end time is an absolute tick count. With TickCount at 1000 and duration
                // 12000, the loops run while TickCount is below 13000.
                int endTime = Environment.TickCount + duration;
                // IDLE is used only when the server supports it and it is also enabled; otherwise
                // the NOOP polling loop runs.
                if ((_supportedExtensions & _enabledExtensions & ImapFeatures.Idle) == 0)
                {
                    do
                    {
                        this.Execute("NOOP");
                        updated |= this._notifications.Count > 0;
                        this.ReportNotifications();
                        // _aborting is read under _sync because another thread can set it while
                        // this thread holds the session lock.
                        lock (this._sync)
                        {
                            if (this._aborting)
                            {
                                break;
                            }
                        }
                        // Sleeps at most 5 seconds and never past the end time. With 12000 ms left
                        // it sleeps 5000. With 3000 left it sleeps 3000. With the deadline already
                        // passed it sleeps 0.
                        int sleepTime = Math.Max(0, Math.Min(5 * 1000, endTime - Environment.TickCount));
                        System.Threading.Thread.Sleep(sleepTime);
                    }
                    while (Environment.TickCount < endTime);
                    // A final NOOP catches changes that arrived during the last sleep. It is
                    // skipped after an abort so the session is not used any further.
                    if (!this._aborting)
                    {
                        this.Execute("NOOP");
                        updated |= this._notifications.Count > 0;
                        this.ReportNotifications();
                    }
                    return updated;
                }
                // A NOOP before IDLE collects pending notifications and reports them, so they are
                // not mixed into the IDLE results.
                this.Execute("NOOP");
                if (this._notifications.Count > 0)
                {
                    this.ReportNotifications();
                }
                // WriteCommand returns the tagged command. It is needed later to match the final
                // tagged reply after DONE.
                string commandName = "IDLE";
                string command = this.WriteCommand(null, commandName);
                // Waits for the continuation that confirms IDLE has started. The trailing true
                // flag is passed only on these IDLE reads.
                ImapResponse idleResponse = this.ReadImapResponse(commandName, ImapResponseKind.Continuation, command, true);
                this.ProcessResponse(commandName, idleResponse);
                updated |= this._notifications.Count > 0;
                this.ReportNotifications();
                // Polls for untagged responses until the deadline. Available mode returns null
                // when nothing is waiting, and each pass sleeps 1 ms to avoid a busy spin.
                while (Environment.TickCount < endTime)
                {
                    lock(this._sync)
                    {
                        if (this._aborting)
                        {
                            this._abortingIdle = true;
                            break;
                        }
                    }
                    // When an abort is seen, _abortingIdle is set before leaving the loop.
                    // CheckTimeout then reports an overrun during the closing DONE as an abort
                    // timeout rather than a cancellation.
                    idleResponse = this.ReadImapResponse(commandName, ImapResponseKind.Available, command, true);
                    if (idleResponse != null)
                    {
                        this.ProcessResponse(commandName, idleResponse);
                        updated |= this._notifications.Count > 0;
                        this.ReportNotifications();
                    }
                    // ResetTimeout on every pass keeps the normal command timeout from firing
                    // during a long, quiet IDLE.
                    System.Threading.Thread.Sleep(1);
                    this.ResetTimeout();
                }
                // DONE ends IDLE whether the deadline passed or an abort was seen. The server then
                // sends the tagged completion for the original IDLE command.
                this.WriteLine("DONE");
                idleResponse = this.ReadImapResponse(commandName, ImapResponseKind.Command, command);
                this.ProcessResponse(commandName, idleResponse);
                updated |= this._notifications.Count > 0;
                this.ReportNotifications();
                return updated;
            }
            catch (Exception ex)
            {
                this.ProcessException(ex);
                throw;
            }
            finally
            {
                // Cleared in finally so a later operation is not treated as being inside an
                // aborted IDLE.
                this._abortingIdle = false;
                this.Unlock();
            }
        }

        /// <summary>
        /// Called while waiting on the server. It measures time since _timerStart, which
        /// ResetTimeout sets. It throws Timeout when the elapsed time exceeds _timeout. During an
        /// abort, it throws once the elapsed time exceeds _abortTimeout: OperationCanceled
        /// normally, or Timeout while IDLE is being aborted. A value of 0 or less disables either
        /// limit.
        /// </summary>
        internal void CheckTimeout()
        {
            int tickCount;
            lock (this._sync)
            {
                // Elapsed time uses integer subtraction of tick counts. For example, start 5000
                // and now 35001 gives 30001, which exceeds a _timeout of 30000.
                tickCount = Environment.TickCount - this._timerStart;
                if ((_timeout > 0) && (tickCount > _timeout))
                {
                    throw new ImapException("Timeout exceeded.", MailClientExceptionStatus.Timeout);
                }
                // The abort limit is checked only after an abort was requested. It usually ends a
                // blocked operation sooner than the normal timeout.
                if (_aborting && (_abortTimeout > 0) && (tickCount > _abortTimeout))
                {
                    if (_abortingIdle)
                    {
                        throw new ImapException("Abort timeout exceeded.", MailClientExceptionStatus.Timeout);
                    }
                    else
                    {
                        throw new ImapException("The operation was aborted.", MailClientExceptionStatus.OperationCanceled);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the connection and returns the greeting text. It tries each resolved address in
        /// turn, optionally starts implicit TLS, and waits until data can be read. It reads the
        /// greeting, rejecting BYE or anything without OK/PREAUTH. Capabilities are loaded,
        /// _connected is set, explicit TLS may be negotiated, and the server flavor is recorded
        /// from the greeting. Any failure shuts the connection down, and socket and proxy errors
        /// are rethrown as ImapException with a matching status.
        /// </summary>
        private string ConnectSync(string serverName, int serverPort, SslConfigBase parameters, SslSecurityMode security, AsyncOperation asyncOp)
        {
            this.Lock();
            string str;
            try
            {
            try
            {
                // The timeout clock restarts here, so the whole connect sequence, including every
                // address attempt, is measured against one _timeout.
                this.SetState(ImapState.Connecting);
                this.ResetTimeout();
                this.Log(TraceEventType.Information, LogCategory.Application, "Connecting to {0}:{1} - {2}.", serverName, serverPort, UltimateVersionInfo.GetVersionString());
                if (this._factory != null)
                {
                    this.Log(TraceEventType.Information, LogCategory.Application, "Proxy: {0}.", this._factory);
                }
                _serverName = serverName;
                this._serverPort = serverPort;
                // Addresses are resolved through the proxy factory when one is set. The loop uses
                // them in list order.
                IList<string> ipAddresses = GetIPAddresses(this._factory, serverName, serverPort);
                int index = 0;
                bool connected = false;
                do
                {
                    string address = ipAddresses[index];
                    if (ipAddresses.Count > 0)
                    {
                        if (index == 0)
                        {
                            this.Log(TraceEventType.Information, LogCategory.Application, "Connecting to {0}.", address);
                        }
                        else
                        {
                            this.Log(TraceEventType.Information, LogCategory.Application, "Reconnecting to {0}.", address);
                        }
                    }
                    // A new socket is made for every attempt. A failed earlier attempt leaves only
                    // its own socket behind.
                    _socket = new ImapSocket(this, this._factory);
                    _socket.Connect(address, serverPort);
                    index++;
                    bool lastAddress = index == ipAddresses.Count;
                    // With implicit TLS, the handshake happens before the greeting. If Upgrade
                    // reports failure, the loop moves on to the next address.
                    if (security == SslSecurityMode.Implicit && !this.Upgrade(parameters, lastAddress))
                    {
                        this.Log(TraceEventType.Information, LogCategory.Application, "Connection closed by the server.");
                        continue;
                    }
                    // Polls in 1-second steps until the server has sent something, checking the
                    // timeout between polls.
                    while (!_socket.Poll(1000000))
                    {
                        this.CheckTimeout();
                    }
                    try
                    {
                        // A ConnectionClosed error at this step on any address but the last moves
                        // on to the next address. Any other status, or a failure on the last
                        // address, is rethrown.
                        _socket.SeldaniaInt32();
                        connected = true;
                    }
                    catch (ImapException connectException)
                    {
                        if (lastAddress || connectException.Status != MailClientExceptionStatus.ConnectionClosed)
                        {
                            throw;
                        }
                    }
                }
                while (!connected);
                // Reads whatever the server sent as its greeting. The greeting has no tag, so no
                // command name or command is given.
                ImapResponse response = this.ReadImapResponse(null, ImapResponseKind.Available, null);
                this.ProcessResponse(null, response);
                // A BYE greeting means the server refused the session. The socket is disposed and
                // cleared before throwing so no half-open connection remains.
                if (response.FindFirstLine("BYE") != null)
                {
                    _socket.Dispose();
                    _socket = null;
                    throw new ImapException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
                }
                // An OK greeting is preferred over PREAUTH; its line provides the welcome text
                // below.
                ImapResponseLine line = response.FindFirstLine("OK") ?? response.FindFirstLine("PREAUTH");
                if (line == null)
                {
                    _socket.Dispose();
                    _socket = null;
                    throw new ImapException("Unexpected IMAP response.", MailClientExceptionStatus.InvalidResponse);
                }
                // A PREAUTH greeting means the session is already logged in, so no Authenticate
                // call is needed.
                if (response.FindFirstLine("PREAUTH") != null)
                {
                    this._authenticated = true;
                }
                this.SetState(ImapState.Ready);
                // Uses the capability list sent inside the greeting's OK response code when
                // present, which saves a round trip. Otherwise Capability issues the CAPABILITY
                // command.
                ImapResponseLine line2 = response.FindFirstLine("OK", "CAPABILITY");
                if (line2 != null)
                {
                    this.Capability(line2.Parameters);
                }
                else
                {
                    this.Capability(null);
                }
                // _connected is set only after the greeting and capabilities succeeded, so
                // CheckConnected fails for any earlier error.
                this._connected = true;
                // Explicit TLS (STARTTLS) is negotiated only after the plain-text greeting and
                // capability exchange.
                if (security == SslSecurityMode.Explicit)
                {
                    this.SecureInternal(parameters);
                }
                // Some servers put the greeting text in the response code parameters rather than
                // the description, so that is the fallback.
                _welcome = line.Description;
                if (string.IsNullOrEmpty(_welcome))
                {
                    _welcome = line.Parameters;
                }
                // The greeting text selects the server flavor stored in
                // _SeldaniaInitializeProcessResponseProcessResponseConnectSync. PLAIN, SSPI and
                // OAuth branch on this value. Checks run in order and the first match wins; a
                // greeting that matches none gets const_0.
                if (this._welcome.IndexOf("Microsoft Exchange") >= 0)
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_2;
                }
                else if (this._welcome.StartsWith("Gimap "))
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_1;
                }
                else if (this._welcome.IndexOf("QQMail") >= 0)
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_3;
                }
                else if (this._welcome.IndexOf("David.fx") >= 0)
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_4;
                }
                else if (this._welcome.IndexOf("Outlook.com") >= 0)
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_5;
                }
                else if (this._welcome.IndexOf("Axigen") >= 0)
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.SeldaniaField7;
                }
                else
                {
                    _SeldaniaInitializeProcessResponseProcessResponseConnectSync = ImapResponseMsgType.const_0;
                }

                // The lock is released on the success path before the return value is chosen.
                this.Unlock();
                if (!string.IsNullOrEmpty(line.Description))
                {
                    str = line.Description;
                }
                else
                {
                    str = line.Parameters;
                }
            }
            catch (System.Net.Sockets.SocketException exception)
            {
                // Socket errors close the connection and are reported as SocketError, with the
                // original exception kept as inner.
                this.Shutdown();
                throw new ImapException(exception.Message, exception, MailClientExceptionStatus.SocketError);
            }
            catch (ProxySocketException proxyException)
            {
                // Proxy failures close the connection. Their status is mapped to the matching mail
                // status, and any unlisted status becomes SocketError.
                this.Shutdown();
                MailClientExceptionStatus connectionFailed;
                switch (proxyException.Status)
                {
                    case ProxySocketExceptionStatus.ConnectionFailed:
                        connectionFailed = MailClientExceptionStatus.ConnectionFailed;
                        break;
                    case ProxySocketExceptionStatus.ConnectionClosed:
                        connectionFailed = MailClientExceptionStatus.ConnectionClosed;
                        break;
                    case ProxySocketExceptionStatus.UnknownHost:
                        connectionFailed = MailClientExceptionStatus.UnknownHost;
                        break;
                    case ProxySocketExceptionStatus.UnknownProxyHost:
                        connectionFailed = MailClientExceptionStatus.UnknownProxyHost;
                        break;
                    default:
                        connectionFailed = MailClientExceptionStatus.SocketError;
                        break;
                }
                throw new ImapException(proxyException.Message, proxyException, connectionFailed);
            }
            catch
            {
                // Any other failure also closes the connection before being rethrown unchanged.
                this.Shutdown();
                throw;
            }
            }
            catch (Exception otherException)
            {
                // Every failure, including the rethrown ImapExceptions above, goes through
                // ProcessException once before it reaches the caller.
                this.ProcessException(otherException);
                throw;
            }
            return str;
        }

        /// <summary>
        /// Copies an existing message to another mailbox.
        /// </summary>
        /// <param name="messageSet">A set of messages to copy.</param>
        /// <param name="destinationFolder">The full name of the destination folder.</param>
        /// <exception cref="ImapException">
        /// Timeout exceeded<br />
        /// A timeout occurred.
        /// 
        /// - or - 
        /// 
        /// The operation was aborted<br />
        /// The operation was canceled by the user.
        /// 
        /// - or - 
        /// 
        /// There is an error accessing the socket used for the connection.
        /// 
        /// - or - 
        /// 
        /// Unexpected IMAP response<br />
        /// The mail server has sent an unexpected response to the IMAP request. This is usually the result of a communication problem.
        /// 
        /// - or - 
        /// 
        /// Operation failed<br />
        /// The IMAP operation has failed.
        /// 
        /// - or - 
        /// 
        /// The server returned an error response<br />
        /// The mail server has reported an error executing the IMAP request. This is usually caused by an incorrect request, or insufficient permissions on the server.
        /// 
        /// - or - 
        /// 
        /// Unable to parse server response<br />
        /// The library could not parse the response from the IMAP server.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Not connected to the server<br />
        /// A connection could not be established.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// <i>messageSet</i> is a null reference (Nothing in Visual Basic).</para>
        /// <para>
        /// - or - </para>
        /// <para>
        /// <i>destinationFolder</i> is a null reference (Nothing in Visual Basic).</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 	<para>
        /// <i>destinationFolder</i> is an empty string.</para>
        /// </exception>
        public ImapCopyMessageReference CopyMessage(ImapMessageIdCollection messageSet, string destinationFolder)
        {
            // Validates the arguments and then copies on the caller's thread. An empty messageSet
            // passes validation and leads to a null result without a command being sent.
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }

            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }
            if (destinationFolder.Length == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", "destinationFolder");
            }

            return CopyMessageSync(messageSet, destinationFolder);
        }

        /// <summary>
        /// Copies an existing message to another mailbox.
        /// </summary>
        /// <param name="messageInboxIndex">Index of the message from the inbox to copy.</param>
        /// <param name="destinationFolder">The full name of the destination folder.</param>
        /// <exception cref="ImapException">
        /// Timeout exceeded<br />
        /// A timeout occurred.
        /// 
        /// - or - 
        /// 
        /// The operation was aborted<br />
        /// The operation was canceled by the user.
        /// 
        /// - or - 
        /// 
        /// There is an error accessing the socket used for the connection.
        /// 
        /// - or - 
        /// 
        /// Unexpected IMAP response<br />
        /// The mail server has sent an unexpected response to the IMAP request. This is usually the result of a communication problem.
        /// 
        /// - or - 
        /// 
        /// Operation failed<br />
        /// The IMAP operation has failed.
        /// 
        /// - or - 
        /// 
        /// The server returned an error response<br />
        /// The mail server has reported an error executing the IMAP request. This is usually caused by an incorrect request, or insufficient permissions on the server.
        /// 
        /// - or - 
        /// 
        /// Unable to parse server response<br />
        /// The library could not parse the response from the IMAP server.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Not connected to the server<br />
        /// A connection could not be established.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// <i>destinationFolder</i> is a null reference (Nothing in Visual Basic).</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 	<para>
        /// <i>destinationFolder</i> is an empty string.</para>
        /// </exception>
        public ImapCopyMessageReference CopyMessage(int messageInboxIndex, string destinationFolder)
        {
            // Wraps a single sequence number in a one-item set and uses the set-based overload, so
            // validation and copying are shared.
            return this.CopyMessage(ImapMessageIdCollection.Build(messageInboxIndex), destinationFolder);
        }

        /// <summary>
        /// Copies an existing message to another mailbox.
        /// </summary>
        /// <param name="uniqueId">Unique ID of the message to copy.</param>
        /// <param name="destinationFolder">The full name of the destination folder.</param>
        /// <exception cref="ImapException">
        /// Timeout exceeded<br />
        /// A timeout occurred.
        /// 
        /// - or - 
        /// 
        /// The operation was aborted<br />
        /// The operation was canceled by the user.
        /// 
        /// - or - 
        /// 
        /// There is an error accessing the socket used for the connection.
        /// 
        /// - or - 
        /// 
        /// Unexpected IMAP response<br />
        /// The mail server has sent an unexpected response to the IMAP request. This is usually the result of a communication problem.
        /// 
        /// - or - 
        /// 
        /// Operation failed<br />
        /// The IMAP operation has failed.
        /// 
        /// - or - 
        /// 
        /// The server returned an error response<br />
        /// The mail server has reported an error executing the IMAP request. This is usually caused by an incorrect request, or insufficient permissions on the server.
        /// 
        /// - or - 
        /// 
        /// Unable to parse server response<br />
        /// The library could not parse the response from the IMAP server.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Not connected to the server<br />
        /// A connection could not be established.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// <i>destinationFolder</i> is a null reference (Nothing in Visual Basic).</para>
        /// <para>
        /// - or - </para>
        /// <para>
        /// <i>uniqueId</i> is a null reference (Nothing in Visual Basic).</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 	<para>
        /// <i>destinationFolder</i> is an empty string.</para>
        /// <para>
        /// - or - </para>
        /// <para>
        /// <i>uniqueId</i> is an empty string.</para>
        /// </exception>
        public ImapCopyMessageReference CopyMessage(string uniqueId, string destinationFolder)
        {
            // Wraps a single unique ID in a one-item set. The collection builder handles null or
            // empty IDs.
            return this.CopyMessage(ImapMessageIdCollection.Build(uniqueId), destinationFolder);
        }

        /// <summary>
        /// Sends COPY or UID COPY for the set to the given folder in the selected mailbox. It
        /// returns a source-to-destination UID map only when the server supports and has enabled
        /// UIDPLUS and answered with COPYUID. Otherwise it returns null after a successful copy.
        /// </summary>
        private ImapCopyMessageReference CopyMessageSync(ImapMessageIdCollection messageSet, string destinationFolder)
        {
            // Returns before taking the lock or checking the session, so an empty set succeeds
            // even when disconnected.
            if (messageSet.Count == 0)
            {
                return null;
            }

            Lock();
            try
            {
                CheckAuthenticated();
                // Sequence numbers and UIDs are relative to the selected mailbox, so a folder must
                // be selected first.
                if (_selectedFolder == null)
                {
                    throw new InvalidOperationException("No folder is selected.");
                }
                // The selected folder's UIDVALIDITY is passed to GetSequence and stored as the
                // source value in the result.
                uint uidValidity = (uint)_selectedFolder.UidValidity;
                StringBuilder sb = messageSet.GetSequence(uidValidity);
                ImapResponse response;
                // The set's ID type decides the command. UIDs use UID COPY and sequence numbers
                // use plain COPY. In both, the folder name is converted to modified UTF-7.
                if (messageSet.Type == ImapIdType.UniqueID)
                {
                    response = Execute("UID COPY", sb, ImapTools.ConvertToModUTF7(destinationFolder));
                }
                else
                {
                    response = Execute("COPY", sb, ImapTools.ConvertToModUTF7(destinationFolder));
                }

                // Without UIDPLUS both supported and enabled, no COPYUID data is expected, so no
                // mapping is returned.
                if ((_supportedExtensions & _enabledExtensions & ImapFeatures.UniqueIdPlus) == 0)
                {
                    return null;
                }
                else
                {
                    // Looks for the COPYUID response code on the OK line. Its parameters are
                    // destination UIDVALIDITY, source UID set and destination UID set.
                    var line = response.FindFirstLine("OK", "COPYUID");
                    if (line != null && line.Parameters != null)
                    {
                        var list = ImapNode.Parse(line.Parameters, response, _encoding);
                        // Fewer than two parsed items means the COPYUID data cannot be used, which
                        // is reported as a parsing error.
                        if (list.Count < 2)
                        {
                            throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                        }
                        uint destinationUidValidity = ImapTools.ToUInt32(list.GetStringNode(0), 0);
                        string sourceIds = list.GetStringNode(1);
                        string destinationIds = list.GetStringNode(2);
                        // Expands each UID set into a list of numbers so source and destination
                        // UIDs can be paired by position.
                        uint[] uidSet = ImapTools.ParseMessageSet(sourceIds);
                        uint[] destinationSet = ImapTools.ParseMessageSet(destinationIds);
                        return new ImapCopyMessageReference(uidValidity, destinationUidValidity, uidSet, destinationSet);
                    }
                    return null;
                }
            }
            catch (Exception exception)
            {
                ProcessException(exception);
                throw;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Prepares SSL parameters for a connection. It uses a clone of the caller's object or a
        /// new one from _settings, so the caller's instance is not changed. The parameters are
        /// validated, CommonName defaults to the connected server name, and certificate request and
        /// validation are routed to this client's events.
        /// </summary>
        private SslConfigBase CopyParameters(SslConfigBase parameters)
        {
            // With no caller parameters, the settings object created in ConstructorInit supplies
            // the defaults.
            if (parameters == null)
            {
                parameters = this._settings.ToParameters();
            }
            else
            {
                parameters = parameters.Clone();
            }
            // A validation failure in the parameters is raised as an ImapException with status
            // OperationFailed.
            SocketUtil.SeldaniaSslConfigBase<ImapException>(parameters, MailClientExceptionStatus.OperationFailed);
            // Both null and empty CommonName fall back to _serverName. This means ConnectSync must
            // have stored the server name before this runs.
            if (parameters.CommonName == null || parameters.CommonName.Length == 0)
            {
                parameters.CommonName = this._serverName;
            }
            // The handlers are wrapped with _asyncOperation, and each call installs new handlers,
            // replacing any the caller set on the parameters.
            parameters.CertificateRequestHandler = new UltimateCertificateProvider(_asyncOperation, this, new EventHandler<CertificateRequiredEventArgs>(this.OnCertificateRequired));
            parameters.CertificateVerifier = new UltimateCertificateValidator(_asyncOperation, this, new EventHandler<CertificateReceivedEventArgs>(this.OnCertificateReceived));
            return parameters;
        }

        /// <summary>
        /// Creates a folder on the mail server.
        /// </summary>
        /// <param name="folder">The full name of the folder to create.</param>
        /// <exception cref="ImapException">
        /// Timeout exceeded<br />
        /// A timeout occurred.
        /// 
        /// - or - 
        /// 
        /// The operation was aborted<br />
        /// The operation was canceled by the user.
        /// 
        /// - or - 
        /// 
        /// There is an error accessing the socket used for the connection.
        /// 
        /// - or - 
        /// 
        /// Unexpected IMAP response<br />
        /// The mail server has sent an unexpected response to the IMAP request. This is usually the result of a communication problem.
        /// 
        /// - or - 
        /// 
        /// Operation failed<br />
        /// The IMAP operation has failed.
        /// 
        /// - or - 
        /// 
        /// The server returned an error response<br />
        /// The mail server has reported an error executing the IMAP request. This is usually caused by an incorrect request, or insufficient permissions on the server.
        /// 
        /// - or - 
        /// 
        /// Unable to parse server response<br />
        /// The library could not parse the response from the IMAP server.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Not connected to the server<br />
        /// A connection could not be established.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// <i>folder</i> is a null reference (Nothing in Visual Basic).</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 	<para>
        /// <i>folder</i> is an empty string.</para>
        /// </exception>
        public void CreateFolder(string folder)
        {
            // Rejects null and empty names before touching the session. The CREATE command sends
            // the name in modified UTF-7, as IMAP requires for non-ASCII folder names.
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", nameof(folder));
            }
            // ExecuteLockedSync runs the command under the session lock.
            this.ExecuteLockedSync("CREATE", ImapTools.ConvertToModUTF7(folder));
        }

        /// <summary>
        /// Deletes a folder by full name. Null and empty names are rejected before the session is
        /// used, and the name is sent in modified UTF-7 like CREATE.
        /// </summary>
        public void DeleteFolder(string folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", "folder");
            }
            this.ExecuteLockedSync("DELETE", ImapTools.ConvertToModUTF7(folder));
        }

        /// <summary>
        /// Marks the messages with the Deleted flag through SetMessageFlagsSync. This method sends
        /// no command that removes them.
        /// </summary>
        public void DeleteMessage(ImapMessageIdCollection messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException(nameof(messageSet));
            }
            // The Add modifier keeps existing flags and only sets Deleted on each message in the
            // set.
            this.SetMessageFlagsSync(messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted);
        }

        /// <summary>
        /// Marks one message, by sequence number, with the Deleted flag. The index is wrapped in a
        /// one-item set and sent without a separate null check.
        /// </summary>
        public void DeleteMessage(int messageInboxIndex)
        {
            this.SetMessageFlagsSync(ImapMessageIdCollection.Build(messageInboxIndex), ImapFlagModifier.Add, ImapMessageFlags.Deleted);
        }
    }
}
