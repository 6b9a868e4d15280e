/*
 * Implements the IMAP protocol steps behind the Imap client: connecting with TLS from the start or
 * with STARTTLS later, reading the greeting and capabilities, fetching message data, downloading
 * parts, appending messages and logging in. Most entry points run between BeginOperation and
 * EndOperation, and each failure goes through HandleException before it is rethrown. The
 * capability text is kept in the capabilities field. GetCapabilityValue parses it into
 * serverFeatures and the authentication method lists, and those later decide whether APPEND
 * returns a UID and whether compression starts after login. Fetches build a FETCH or UID FETCH
 * item list from a fields bitmask, and ParseFetchResponse uses the same mask to choose which
 * returned items to store.
 */
using System;
using ComponentPro.Net.Mail.Headers;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Security.Cryptography;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Network;
using ComponentPro.Security;
namespace ComponentPro.Net.Mail{
	public partial class Imap: Component, ISocketClient{

		/// <summary>
		/// Opens the channel, secures it at once in implicit mode, then reads the untagged greeting
		/// and returns its text. A BYE greeting, or one with neither OK nor PREAUTH, closes the
		/// channel, clears it and throws. State is set to Ready before capabilities are loaded, and
		/// LoadCapabilities may send a CAPABILITY command when the greeting carries none.
		/// </summary>
		private string ConnectCore(string host, int port, SslConfig sslConfig, SecurityMode securityMode, AsyncOperation asyncOperation) {
			BeginOperation();
			try{
				try{
					SetState(MailClientState.Connecting);
					UpdateActivity();
					WriteTrace(TraceEventType.Information, 0, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", host, port, "UltimateMail", GetType().Assembly.GetName().Version, connectionSettings != null ? connectionSettings.ToString() : "NONE");
					connection = new ImapChannel(this, connectionSettings, host, port);
					serverName = host;
					serverPort = port;
					if(securityMode == SecurityMode.Implicit){
						// In implicit mode the TLS settings are prepared here, after serverName is
						// recorded, so PrepareSslConfig can read ServerName when the CommonName is
						// empty.
						sslConfig = PrepareSslConfig(sslConfig, asyncOperation);
						try{
							connection.Secure(sslConfig);
						}catch(TlsException tlsEx){
							// When the handshake fails, a string TlsData entry is checked for an
							// IMAP untagged prefix. '* BY' is reported as a refusal. Any other '*
							// ' line means plain IMAP text arrived, so the caller is told to use
							// explicit mode. In every other case a new TlsException wraps the
							// original.
							string tlsData = tlsEx.Data["TlsData"] as string;
							if(tlsData != null){
								if(tlsData.StartsWith("* BY", StringComparison.Ordinal)){
									throw new ImapException("The connection has been refused when SSL negotiation was in progress.", tlsEx, MailClientExceptionStatus.InvalidResponse);
								}else if(tlsData.StartsWith("* ", StringComparison.Ordinal)){
									throw new ImapException("You are trying to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Please try again with the explicit security mode instead.", tlsEx, MailClientExceptionStatus.InvalidResponse);
								}
							}
							throw new TlsException(tlsEx.Message, tlsEx);
						}
						secured = true;
					}
					// Polls in slices until the greeting is readable; each empty wait calls CheckTimeout
					// between tries.
					while(!connection.Poll(1000000))
						CheckTimeout();
					// The greeting has no command tag, so it is read as an untagged response, and
					// ProcessResponse handles it before the BYE check.
					ImapResponse greeting = ReadResponse(null, ImapResponseKind.Untagged, null, false);
					ProcessResponse(null, greeting);
					if(greeting.FindLine("BYE") != null){
						connection.Close();
						connection = null;
						throw new ImapException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
					}
					// PREAUTH is accepted in place of OK, and the chosen line supplies both the
					// stored greeting and the return value.
					ImapResponseLine okLine = greeting.FindLine("OK") ?? greeting.FindLine("PREAUTH");
					if(okLine == null){
						connection.Close();
						connection = null;
						throw new ImapException("Unexpected IMAP response.", MailClientExceptionStatus.InvalidResponse);
					}
					if(greeting.FindLine("PREAUTH") != null){
						authenticated = true;
					}
					SetState(MailClientState.Ready);
					// A greeting whose OK line carries a CAPABILITY code supplies the capabilities
					// directly. Otherwise null makes LoadCapabilities send its own CAPABILITY
					// command.
					ImapResponseLine capabilityLine = greeting.FindLine("OK", "CAPABILITY");
					if(capabilityLine != null){
						LoadCapabilities(capabilityLine.Parameters);
					}else{
						LoadCapabilities(null);
					}
					// connected is set before StartTls. In explicit mode StartTls sends STARTTLS
					// on the ready session and then reloads the capabilities.
					connected = true;
					if(securityMode == SecurityMode.Explicit){
						StartTls(sslConfig);
					}
					// The stored greeting uses the line's description, or its parameters when the
					// description is null or empty. The return value below makes the same choice.
					this.greeting = okLine.Description;
					if(string.IsNullOrEmpty(this.greeting)){
						this.greeting = okLine.Parameters;
					}
					EndOperation();
					if(okLine.Description == null || okLine.Description.Length == 0){
						return okLine.Parameters;
					}else{
						return okLine.Description;
					}
				}catch(SocketException socketEx){
					// Socket errors close the connection and are rethrown as an ImapException with
					// SocketError status.
					CloseConnection();
					throw new ImapException(socketEx.Message, socketEx, MailClientExceptionStatus.SocketError);
				}catch(ProxySocketException proxyEx){
					CloseConnection();
					MailClientExceptionStatus status;
					// Each listed proxy status maps to the mail status of the same name. Any other
					// status becomes SocketError.
					switch(proxyEx.Status){
					case ProxySocketExceptionStatus.ConnectionFailed:
						status = MailClientExceptionStatus.ConnectionFailed;
						break;
					case ProxySocketExceptionStatus.UnknownHost:
						status = MailClientExceptionStatus.UnknownHost;
						break;
					case ProxySocketExceptionStatus.UnknownProxyHost:
						status = MailClientExceptionStatus.UnknownProxyHost;
						break;
					case ProxySocketExceptionStatus.ConnectionClosed:
						status = MailClientExceptionStatus.ConnectionClosed;
						break;
					default:
						status = MailClientExceptionStatus.SocketError;
						break;
					}
					throw new ImapException(proxyEx.Message, proxyEx, status);
				}catch{
					// Any other exception closes the connection and is rethrown unchanged. The
					// outer handler then passes every exception, including the rewrapped ones, to
					// HandleException.
					CloseConnection();
					throw;
				}
			}catch(Exception ex){
				HandleException(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns an empty string when the client is already disconnected. In the Ready state it
		/// sends LOGOUT, raises queued updates, clears the current folder and returns the server's
		/// description. InvalidOperationException and ImapException from that exchange are
		/// swallowed, and the finally block closes the connection on every path. In any other state
		/// nothing is sent, and an empty string is returned after closing.
		/// </summary>
		private string DisconnectCore() {
			BeginOperation();
			try{
				if(state == MailClientState.Disconnected) {
					EndOperation();
					return "";
				}
				try {
					if(state == MailClientState.Ready) {
						ImapResponse response = SendCommandResponse("LOGOUT");
						RaiseQueuedUpdates();
						currentFolder = null;
						return response.Description;
					}
				}
	            catch(InvalidOperationException) {
				}
				catch(ImapException) {
				}
				finally {
	                CloseConnection();
				}
				return "";
			}catch(Exception ex){
				HandleException(ex);
				throw;
			}
		}

		/// <summary>
		/// Searches the stored capabilities for the name as a whole space-delimited word, ignoring
		/// case, and joins the '=' values of every match with spaces. For 'IMAP4rev1 AUTH=PLAIN
		/// AUTH=XOAUTH2 IDLE', 'AUTH' gives 'PLAIN XOAUTH2', 'IDLE' gives an empty string and a
		/// missing name gives null. Callers therefore test for null to check presence. The name
		/// goes into the pattern unescaped.
		/// </summary>
		private string GetCapabilityValue(string capability) {
			string pattern = string.Format(CultureInfo.InvariantCulture, "(?:^|\\x20){0}(?:$|\\x20|=([^\\x20]*))", capability);
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase|RegexOptions.Multiline);
			Match match = regex.Match(capabilities);
			if(!match.Success){
				return null;
			}
			StringBuilder result = new StringBuilder();
			do{
				if(result.Length > 0){
					result.Append(' ');
				}
				result.Append(match.Groups[1].Value);
				match = match.NextMatch();
			}while(match.Success);
			return result.ToString();
		}

		/// <summary>
		/// Stores the capability string, sending CAPABILITY to get it when null is passed. It then
		/// rebuilds serverFeatures, loginDisabled and both method arrays, replacing any earlier
		/// values. ClearText comes first, and only when LOGINDISABLED is absent. SASL methods
		/// follow in a fixed order, so 'AUTH=PLAIN AUTH=CRAM-MD5' yields ClearText, CramMD5, Plain.
		/// </summary>
		private void LoadCapabilities(string capabilities) {
			ImapResponse response;
			ImapResponseLine line;
			if(capabilities == null) {
				response = SendCommandResponse("CAPABILITY");
				line = response.FindLine("CAPABILITY", null);
				if(line == null || line.Parameters == null) {
					throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "CAPABILITY"), MailClientExceptionStatus.InvalidResponse);
				}
				capabilities = line.Parameters;
			}
			// This must be set before any GetCapabilityValue call below, because that method reads
			// the field.
			this.capabilities = capabilities;
			ImapFeatures features = 0;
			if(GetCapabilityValue("UIDPLUS") != null) {
				features |= ImapFeatures.UniqueIdPlus;
			}
			if(GetCapabilityValue("IDLE") != null) {
				features |= ImapFeatures.Idle;
			}
			// The plus sign is escaped because GetCapabilityValue uses the name as a regular
			// expression.
			if(GetCapabilityValue("LITERAL\\+") != null) {
				features |= ImapFeatures.LiteralPlus;
			}
			if(GetCapabilityValue("XLIST") != null) {
				features |= ImapFeatures.Xlist;
			}
			ArrayList methods = new ArrayList();
			if(GetCapabilityValue("LOGINDISABLED") != null) {
				loginDisabled = true;
			}else{
				methods.Add(ImapAuthenticationMethod.ClearText);
				loginDisabled = false;
			}
			string auth = GetCapabilityValue("AUTH");
			if(auth != null){
				// A space is added at each end so the first and last names also match the ' NAME '
				// searches; without it, a lone 'PLAIN' would not be found.
				auth = " " + auth.ToUpper(CultureInfo.InvariantCulture) + " ";
				if(auth.IndexOf(" CRAM-MD5 ") >= 0){
					methods.Add(ImapAuthenticationMethod.CramMD5);
				}
				if(auth.IndexOf(" DIGEST-MD5 ") >= 0){
					methods.Add(ImapAuthenticationMethod.DigestMD5);
				}
				if(auth.IndexOf(" PLAIN ") >= 0){
					methods.Add(ImapAuthenticationMethod.Plain);
				}
				if(auth.IndexOf(" LOGIN ") >= 0){
					methods.Add(ImapAuthenticationMethod.Login);
				}
				if(auth.IndexOf(" EXTERNAL ") >= 0){
					methods.Add(ImapAuthenticationMethod.External);
				}
				if(auth.IndexOf(" XOAUTH2 ") >= 0){
					methods.Add(ImapAuthenticationMethod.OAuth20);
				}
			}
			string compress = GetCapabilityValue("COMPRESS");
			if(compress != null){
				// COMPRESS values are matched the same way, and only DEFLATE sets the Compression
				// feature.
				compress = " " + compress.ToUpper(CultureInfo.InvariantCulture) + " ";
				if(compress.IndexOf(" DEFLATE ") >= 0){
					features |= ImapFeatures.Compression;
				}
			}
			serverFeatures = features;
			authenticationMethods = (ImapAuthenticationMethod[])methods.ToArray(typeof(ImapAuthenticationMethod));
			// A separate clone is kept so the set of methods the server advertised stays apart
			// from the list in allowedAuthenticationMethods.
			allowedAuthenticationMethods = (ImapAuthenticationMethod[])authenticationMethods.Clone();
			// A PREAUTH capability marks the session authenticated; when it is absent, the flag is
			// left as it was.
			if(GetCapabilityValue("PREAUTH") != null) {
				authenticated = true;
			}
		}

		/// <summary>
		/// Upgrades a connected session with STARTTLS. CheckConnected throws first when there is no
		/// connection, and EndOperation runs in finally even on failure.
		/// </summary>
		private void SecureCore(SslConfig sslConfig) {
			BeginOperation();
			try{
				CheckConnected();
				StartTls(sslConfig);
			}catch(Exception ex){
				HandleException(ex);
				throw;
			}finally{
				EndOperation();
			}
		}

		/// <summary>
		/// Takes the TLS settings from the client's config when none are given, or from the
		/// supplied object's GetSslConfig otherwise. It fills an empty CommonName with ServerName
		/// and installs certificate request and verification handlers tied to this client and the
		/// async operation, so certificate events reach OnCertificateRequired and
		/// OnCertificateReceived.
		/// </summary>
		private SslConfig PrepareSslConfig(SslConfig sslConfig, AsyncOperation asyncOperation) {
			if(sslConfig == null) {
				sslConfig = config.GetSslConfig();
			}else{
				sslConfig = sslConfig.GetSslConfig();
			}
			if(sslConfig.CommonName == null || sslConfig.CommonName.Length == 0) {
				sslConfig.CommonName = ServerName;
			}
			sslConfig.CertificateRequestHandler = new MailClientCertificateSelector(asyncOperation, this, this.OnCertificateRequired);
			sslConfig.CertificateVerifier = new MailCertificateVerifier(asyncOperation, this, this.OnCertificateReceived);
			return sslConfig;
		}

		/// <summary>
		/// Sends STARTTLS and then secures the channel. Capabilities read before TLS are dropped by
		/// loading them again over the secured channel, and only then is the session marked
		/// secured. This path takes the asyncOperation field, whereas ConnectCore passes its own.
		/// </summary>
		private void StartTls(SslConfig sslConfig) {
			// Sending STARTTLS
			sslConfig = PrepareSslConfig(sslConfig, asyncOperation);
			SendCommandResponse("STARTTLS");
			// Convert to SSL
			connection.Secure(sslConfig);
			// Reset capability for security.
			LoadCapabilities(null);
			secured = true;
		}

		/// <summary>
		/// Sends LIST with an empty reference and the encoded folder name, and builds a Folder from
		/// the first LIST line. It returns null when no such line or no parameters came back.
		/// throwOnError is handed on to SendCommandResponse.
		/// </summary>
		private Folder ListFolder(string folderName, bool throwOnError) {
			const string command = "LIST";
			ImapResponse response = SendCommandResponse(throwOnError, command, "", ImapUtil.EncodeFolderName(folderName));
			ImapResponseLine line = response.FindLine(command, null);
			if(line == null || line.Parameters == null) {
				return null;
			}
			ImapList list = ImapList.Parse(line.Parameters, response, encoding);
			Folder folder = Folder.FromListResponse(list, null, Config);
			return folder;
		}

		/// <summary>
		/// Builds the FETCH item list from the fields mask and sends FETCH, or UID FETCH for a set
		/// of unique ids. A mask exactly equal to FlagBit28 requests headers only, and one exactly
		/// equal to FlagBit29 requests the whole body. Any other mask is read bit by bit.
		/// </summary>
		private ImapResponse SendFetch(ImapMessageSet messageSet, int fields, uint uidValidity, bool ignoreMissing, string partial) {
			StringBuilder items;
			if(fields == FlagBit28) {
				if(messageSet.SetType == ImapMessageSetType.UniqueIds) {
					items = new StringBuilder("(UID BODY.PEEK[HEADER])");
				}
				else {
					items = new StringBuilder("(BODY.PEEK[HEADER])");
				}
			}
			else if(fields == FlagBit29) {
				var bodyItems = new StringBuilder();
				bodyItems.Append('(');
				if(messageSet.SetType == ImapMessageSetType.UniqueIds) {
					bodyItems.Append("UID ");
				}
				bodyItems.Append("BODY");
				if(Config.DontSetSeenFlagAfterDownload){
					bodyItems.Append(".PEEK");
				}
				// BODY[] sets the seen flag unless DontSetSeenFlagAfterDownload selects
				// BODY.PEEK[]. A partial value such as '0.1024' becomes BODY[]<0.1024>.
				bodyItems.Append("[]");
				if(partial != null) {
					bodyItems.Append('<');
					bodyItems.Append(partial);
					bodyItems.Append('>');
				}
				bodyItems.Append(')');
				items = bodyItems;
			}
			else {
				var fieldItems = new StringBuilder();
				fieldItems.Append('(');
				// Each item ends with a space, and the last space is later replaced by ')'. For
				// fields = 12 on a sequence set, the list becomes '(RFC822.SIZE FLAGS)'.
				if((fields & 2) == 2 || messageSet.SetType == ImapMessageSetType.UniqueIds) {
					fieldItems.Append("UID ");
				}
				if((fields & 4) == 4) {
					fieldItems.Append("RFC822.SIZE ");
				}
				if((fields & 8) == 8) {
					fieldItems.Append("FLAGS ");
				}
				if((fields & 16) == 16) {
					fieldItems.Append("INTERNALDATE ");
				}
				// Every bit of 287 is also in 799, so the full-header test comes first. The two
				// requests then exclude each other: BODY.PEEK[HEADER] when all of 799 is set,
				// otherwise ENVELOPE when all of 287 is set.
				if((fields & 799) == 799) {
					fieldItems.Append("BODY.PEEK[HEADER] ");
				}
				else if((fields & 287) == 287) {
					fieldItems.Append("ENVELOPE ");
				}
				if((fields & 1024) == 1024 || (fields & 2048) == 2048) {
					fieldItems.Append("BODY ");
				}
				// If only '(' is present, no item was chosen, so RFC822.SIZE is added to keep the
				// list from being empty.
				if(fieldItems.Length == 1) {
					fieldItems.Append("RFC822.SIZE ");
				}
				fieldItems[fieldItems.Length - 1] = ')';
				items = fieldItems;
			}
			StringBuilder setText = messageSet.BuildString(uidValidity);
			string command;
			if(messageSet.SetType == ImapMessageSetType.UniqueIds) {
				command = "UID FETCH";
			}
			else {
				command = "FETCH";
			}
			string commandLine = WriteCommand(null, command, setText, items);
			ImapResponse response = ReadResponse(command, ImapResponseKind.Tagged, commandLine, false);
			bool throwOnError = true;
			// With ignoreMissing, a NO with exactly this description is processed with
			// throwOnError false, so the messages that were returned can still be parsed.
			if(ignoreMissing && response.Code == ImapResponseCode.No && response.Description == "Some messages in the mailbox had previously been expunged and could not be returned.") {
				throwOnError = false;
			}
			ProcessResponse(command, response, throwOnError);
			return response;
		}

		/// <summary>
		/// Fetches once, then asks the collection which entries still lack the requested parts and
		/// fetches those one more time. If any are still missing after that, it throws unless
		/// ignoreMissing is set.
		/// </summary>
		private void FetchMessages(ImapMessageCollection messages, ImapMessageSet messageSet, int fields, uint uidValidity, bool ignoreMissing, string partial, long offset) {
			ImapResponse response = SendFetch(messageSet, fields, uidValidity, ignoreMissing, partial);
			ParseFetchResponse(messages, response, fields, uidValidity, encoding, offset);
			messageSet = messages.GetMissingIndexes((ImapEnvelopeParts)fields);
			if(messageSet != null) {
				response = SendFetch(messageSet, fields, uidValidity, ignoreMissing, partial);
				ParseFetchResponse(messages, response, fields, uidValidity, encoding, offset);
			}
			messageSet = messages.GetMissingIndexes((ImapEnvelopeParts)fields);
			if(messageSet != null && ignoreMissing == false) {
				throw new ImapException("One or more messages missing.", MailClientExceptionStatus.ParsingError);
			}
		}

		private void FetchBodyTexts(ImapMessageCollection messages, int fields) {
			// Runs only when bit 1024 of fields is set. Each text part with subtype plain or html
			// is fetched by its own FETCH, addressed by the message's inbox index, and stored
			// through LoadPartBody. Parts of other kinds and subtypes are skipped.
			if((fields & 1024) != 1024) {
				return;
			}
			StringBuilder items = new StringBuilder();
			for(int i = 0; i < messages.Count; i++) {
				ImapMessage message = messages[i];
				int index = message.MessageInboxIndex;
				string plainText = null;
				string htmlText = null;
				bool skip = false;
				foreach(ImapMessagePart part in message.GetParts()) {
					if(part.Kind == ImapMessagePartKind.Text) {
						switch(part.Subtype) {
						case "plain":
							if(plainText != null) {
								continue;
							}
							break;
						case "html":
							if(htmlText != null) {
								continue;
							}
							break;
						default:
							continue;
						}
						items.Length = 0;
						items.Append("(BODY");
						if(Config.DontSetSeenFlagAfterDownload){
							items.Append(".PEEK");
						}
						items.Append("[");
						items.Append(part.Section);
						items.Append("])");
						// false is passed so that a failed FETCH comes back as a response code to
						// inspect here.
						ImapResponse response = SendCommandResponse(false, "FETCH", index, items);
						switch(response.Code) {
						// A NO with exactly this description marks the message to be skipped. Any
						// other NO goes on to the Bad case and throws.
						case ImapResponseCode.No:
							if(response.Description != "Some messages could not be FETCHed (Failure)") {
								goto case ImapResponseCode.Bad;
							}
							skip = true;
							break;
						case ImapResponseCode.Bad:
							throw new ImapException(response);
						}
						if(skip) {
							break;
						}
						LoadPartBody(message, part, response, encoding);
					}
				}
				if(skip) {
					// The skipped message is removed, and i is decremented so the message that
					// shifts into this slot is not passed over.
					messages.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Returns null with sequence number 0 for lines that are not FETCH. A FETCH line must
		/// parse into exactly two items: a positive sequence number and a parenthesised list. For
		/// example, '12 (UID 34 FLAGS (\Seen))' gives 12 and the inner list, and any other shape
		/// throws a parsing error.
		/// </summary>
		private static ImapList ParseFetchLine(ImapResponseLine line, ImapResponse response, Encoding encoding, out int sequenceNumber) {
			if(line.Code != "FETCH") {
				sequenceNumber = 0;
				return null;
			}
			var list = ImapList.Parse(line.Parameters, response, encoding);
			if(list.Count != 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			sequenceNumber = ImapUtil.GetIntValue(list.GetString(0), -1);
			if(sequenceNumber < 1) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			list = list.GetItem(1) as ImapList;
			if(list == null) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return list;
		}

		/// <summary>
		/// Looks in every FETCH line for the name 'BODY[section]', ignoring case. The stream the
		/// part builds from its value is stored under 'BODY.' plus the upper-cased subtype, such as
		/// BODY.PLAIN, and a null stream stores nothing. Names and values alternate, so the loop
		/// steps by two and stops before a name that has no value.
		/// </summary>
		private static void LoadPartBody(ImapMessage message, ImapMessagePart part, ImapResponse response, Encoding encoding) {
			string key = "BODY[" + part.Section + "]";
			foreach(ImapResponseLine line in response.GetResponseLines()) {
				int sequenceNumber;
				var list = ParseFetchLine(line, response, encoding, out sequenceNumber);
				if(list != null) {
					for(int i = 0; i < list.Count - 1; i += 2) {
						string name = list.GetString(i);
						if(name == null) {
							continue;
						}
						if(string.Compare(name, key, true, CultureInfo.InvariantCulture) == 0) {
							object value = list.GetItem(i + 1);
							var stream = part.CreateStream(value);
							if(stream != null) {
								message.SetField("BODY." + part.Subtype.ToUpper(CultureInfo.InvariantCulture), stream, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each FETCH line it first registers the sequence number with the collection, then
		/// walks the name/value pairs. Only items the fields mask asked for are stored, using the
		/// same bit tests SendFetch used to request them, and unknown names are ignored.
		/// </summary>
		private static void ParseFetchResponse(ImapMessageCollection messages, ImapResponse response, int fields, uint uidValidity, Encoding encoding, long offset) {
			foreach(ImapResponseLine line in response.GetResponseLines()) {
				int sequenceNumber;
				ImapList list = ParseFetchLine(line, response, encoding, out sequenceNumber);
				if(list != null) {
					messages.SetValue(sequenceNumber, null, null, (ImapEnvelopeParts)fields);
					for(int i = 0; i < list.Count - 1; i += 2) {
						string name = list.GetString(i);
						if(name == null) {
							continue;
						}
						name = name.ToUpper(CultureInfo.InvariantCulture);
						// With a non-negative offset, a partial body name ending in that offset is
						// renamed. For offset 0, 'BODY[]<0>' becomes 'BODY[]' and so reaches the
						// body case below.
						if(offset >= 0) {
							if(name.StartsWith("BODY[") || name.StartsWith("BODY.PEEK[]<") || name.StartsWith("RFC822")) {
								if(name.EndsWith("<" + offset + ">")) {
									name = "BODY[]";
								}
							}
						}
						object value = list.GetItem(i + 1);
						switch(name) {
						case "UID":
							// The UID is combined with uidValidity into a unique id. A zero or
							// unparsable UID throws.
							uint uid = ImapUtil.GetUintValue(ImapList.ToText(value, ProtocolEncoding.Latin1), 0);
							if(uid == 0) {
								throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
							}
							value = ImapMessageSet.MakeUniqueId(uidValidity, uid);
							break;
						case "RFC822.SIZE":
							if((fields & 4) != 4) {
								continue;
							}
							break;
						case "BODY[]":
						case "BODY.PEEK[]":
						case "RFC822":
							// Whole bodies are kept only when the mask is exactly FlagBit29.
							if(fields != FlagBit29) {
								continue;
							}
							break;
						case "FLAGS":
							if((fields & 8) != 8) {
								continue;
							}
							break;
						case "INTERNALDATE":
							if((fields & 16) != 16) {
								continue;
							}
							break;
						case "BODY[HEADER]":
						case "BODY.PEEK[HEADER]":
						case "RFC822.HEADER":
							// Headers are kept when every bit of 799 is set or when the mask is
							// exactly FlagBit28.
							if((fields & 799) != 799 && fields != FlagBit28) {
								continue;
							}
							break;
						case "ENVELOPE":
							if((fields & 287) != 287) {
								continue;
							}
							break;
						case "BODY":
							if((fields & 1024) != 1024 && (fields & 2048) != 2048) {
								continue;
							}
							break;
						default:
							continue;
						}
						messages.SetValue(sequenceNumber, name, value, (ImapEnvelopeParts)fields);
					}
				}
			}
		}

		/// <summary>
		/// Writes one part of the message set to output through a decoding stream chosen from the
		/// section id, using BODY.PEEK. Unchunked mode sends one FETCH. Chunked mode requests
		/// windows such as BODY.PEEK[1]&lt;0.65536&gt;, then &lt;65536.65536&gt;, and so on, until
		/// the returned data is empty. It returns true after writing and closing output, and false
		/// when the matching value is neither bytes nor an empty string, or when nothing matched.
		/// </summary>
		private bool DownloadPart(ImapMessageSet messageSet, string partId, bool chunked, Stream output) {
			var part = ImapMessagePart.FromSectionId(partId);
			// From here on, output is the decoding wrapper, so the Close below closes the wrapper.
			output = part.DecodingInfo.CreateDecodingStream(output);
			BeginOperation();
			try
			{
				CheckLoggedIn();
				if (currentFolder == null)
				{
					throw new InvalidOperationException("No folder is selected.");
				}
				var offset = 0;
				const int chunkSize = 65536;
				while (true)
				{
					bool fetchNext = false;
					var items = new StringBuilder();
					items.Append("BODY");
					items.Append(".PEEK");
					items.Append("[");
					items.Append(part.Section);
					items.Append("]");
					if (chunked)
					{
						items.Append("<");
						items.Append(offset.ToString(CultureInfo.InvariantCulture));
						items.Append(".");
						items.Append(chunkSize.ToString(CultureInfo.InvariantCulture));
						items.Append(">");
					}
					// The selected folder's UidValidity is needed to build the set text, which is
					// why a folder must be selected.
					var uidValidity = (uint)currentFolder.UidValidity;
					StringBuilder setText = messageSet.BuildString(uidValidity);
					string command;
					if (messageSet.SetType == ImapMessageSetType.UniqueIds)
					{
						command = "UID FETCH";
					}
					else
					{
						command = "FETCH";
					}
					ImapResponse response = SendCommandResponse(command, setText, items);
					string key = "BODY[" + part.Section + "]";
					if (chunked)
					{
						// A partial FETCH reply names only the starting offset, for example
						// BODY[1]<65536>, so the key is built in that form.
						key += "<" + offset.ToString(CultureInfo.InvariantCulture) + ">";
					}
					string upperKey = key.ToUpper(CultureInfo.InvariantCulture);
					bool headerFields = upperKey.IndexOf("[HEADER.FIELDS") >= 0;
					foreach (ImapResponseLine line in response.GetResponseLines())
					{
						int sequenceNumber;
						ImapList list = ParseFetchLine(line, response, encoding, out sequenceNumber);
						if (list != null)
						{
							for (int i = 0; i < list.Count - 1; i += 2)
							{
								string name = list.GetString(i);
								if (name == null)
								{
									continue;
								}
								// For HEADER.FIELDS sections, a name that begins the key starts a
								// forward scan for a ']' item. The item after ']' is read as the
								// data, and if no ']' is found, the rest of this line is
								// abandoned.
								if (headerFields)
								{
									if (key.StartsWith(name))
									{
										i++;
										key = null;
										for (; i < list.Count - 1; i++)
										{
											name = list.GetString(i);
											if (name == "]")
											{
												key = name;
												break;
											}
										}
										if (key == null)
										{
											break;
										}
									}
								}
								if (string.Compare(name, key, true, CultureInfo.InvariantCulture) == 0)
								{
									object value = list.GetItem(i + 1);
									byte[] data = value as byte[];
									if (data == null)
									{
										if (value as string != string.Empty)
										{
											return false;
										}
										data = new byte[0];
									}
									output.Write(data, 0, data.Length);
									// Non-empty chunked data triggers another fetch. An empty
									// chunk, or any unchunked reply, closes output and ends with
									// true.
									if (chunked && data.Length > 0)
									{
										// The offset advances by at most one chunk; for example,
										// 65536 bytes read from offset 0 move the next request to
										// 65536.
										offset += Math.Min(chunkSize, data.Length);
										fetchNext = true;
										break;
									}
									output.Close();
									return true;
								}
							}
						}
						if (fetchNext)
						{
							break;
						}
					}
					if (!fetchNext)
					{
						break;
					}
				}
				return false;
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
		/// Checks the arguments and keywords, then sends APPEND with the encoded folder name,
		/// flags, formatted date and the stream as the literal. When a UID can be expected, the
		/// APPENDUID parameters, such as '38505 3955', give the UID validity and the UID. These are
		/// combined into a unique id, and a zero in either throws.
		/// </summary>
		private string AppendMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime date, string[] keywords) {
			if(folder == null) {
				throw new ArgumentNullException("folder");
			}
			if(folder.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}
			if(input == null) {
				throw new ArgumentNullException("input");
			}
			ImapUtil.ValidateKeyword(keywords);
			string dateText = ImapUtil.FormatDate(date);
			StringBuilder flagsText = ImapUtil.FormatFlags(flags, keywords);
			ImapResponse response = SendCommandResponse("APPEND", ImapUtil.EncodeFolderName(folder), flagsText, dateText, input);
			// A UID is returned only when UIDPLUS is both advertised and enabled in _enabledFeatures;
			// otherwise the result is null.
			if((serverFeatures & _enabledFeatures & ImapFeatures.UniqueIdPlus) == 0) {
				return null;
			}
			ImapResponseLine line = response.FindLine("OK", "APPENDUID");
			if(line == null || line.Parameters == null) {
				throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "APPENDUID"), MailClientExceptionStatus.InvalidResponse);
			}
			ImapList list = ImapList.Parse(line.Parameters, response, encoding);
			if(list.Count < 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			uint uidValidity = ImapUtil.GetUintValue(list.GetString(0), 0);
			uint uid = ImapUtil.GetUintValue(list.GetString(1), 0);
			if(uidValidity == 0 || uid == 0) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return ImapMessageSet.MakeUniqueId(uidValidity, uid);
		}

		/// <summary>
		/// A missing Date is set to the local current time and a missing MessageId to a new
		/// identifier, so the caller's message object is changed. The message is then saved to
		/// memory, rewound to position 0 and appended with that date.
		/// </summary>
		private string AppendMessage(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords) {
			if(message == null){
				throw new ArgumentNullException("message");
			}
			if(message.Date == null){
				message.Date = new MailDateTime(DateTime.Now);
			}
			if(message.MessageId == null) {
				message.MessageId = new MessageIdentifier();
			}
			MemoryStream stream = new MemoryStream();
			message.Save(stream);
			stream.Position = 0;
			return AppendMessage(folder, stream, flags, message.Date, keywords);
		}

		/// <summary>
		/// Runs the login routine for the chosen method and records the user name. Capabilities are
		/// reloaded from an untagged CAPABILITY line, or else from an OK [CAPABILITY] code, in the
		/// reply; if neither is present, the earlier set stays. The session is marked authenticated
		/// only after that.
		/// </summary>
		private void Authenticate(string userName, string password, ImapAuthenticationMethod method, IntegratedLoginContext state) {
			ImapResponse response;
			switch(method) {
			case ImapAuthenticationMethod.Plain:
				response = AuthenticatePlain(userName, password);
				break;
			case ImapAuthenticationMethod.Login:
				response = LoginPlainCore(userName, password);
				break;
			case ImapAuthenticationMethod.DigestMD5:
				response = AuthenticateDigestMD5(userName, password);
				break;
			case ImapAuthenticationMethod.CramMD5:
				response = LoginCore(userName, password);
				break;
			case ImapAuthenticationMethod.ClearText:
				response = LoginClearText(userName, password);
				break;
			case ImapAuthenticationMethod.External:
				response = AuthenticateExternal(userName);
				break;
			case ImapAuthenticationMethod.OAuth20:
				response = AuthenticateOAuth(password);
				break;
			default:
				throw new ArgumentException("Unknown authentication method.", "method");
			}
			this.userName = userName;
			ImapResponseLine line = response.FindLine("CAPABILITY", null);
			if(line == null) {
				line = response.FindLine("OK", "CAPABILITY");
			}
			if(line != null) {
				LoadCapabilities(line.Parameters);
			}
			authenticated = true;
			if((serverFeatures & _enabledFeatures & ImapFeatures.Compression) != 0) {
				// Enable IMAP Compression in case of success.
				const string command = "COMPRESS";
				// COMPRESS DEFLATE is sent only when the server offers it and the feature is
				// enabled. Its response is processed without throwing, and the channel filters are
				// enabled only after an OK, so a refusal leaves the stream as it was.
				string commandLine = WriteCommand(null, command, "DEFLATE");
				ImapResponse compressResponse = ReadResponse(command, ImapResponseKind.Tagged, commandLine, false);
				ProcessResponse(command, compressResponse, false);
				if(compressResponse.Code == ImapResponseCode.Ok) {
					connection.EnableFilters();
				}
			}
		}

		private ImapResponse LoginClearText(string userName, string password) {
			const string command = "LOGIN";
			// The first text given to WriteCommandCore shows the password as one asterisk per
			// character, for example 'LOGIN user ******' for a six-character password.
			string commandLine = WriteCommandCore(null, command, "LOGIN " + userName + " " +
				"".PadRight(password.Length, '*'), userName, password);
			ImapResponse response = ReadResponse(command, ImapResponseKind.Tagged, commandLine, false);
			ProcessResponse(command, response);
			return response;
		}

		private ImapResponse AuthenticateExternal(string identity) {
			const string command = "AUTHENTICATE";
			if(identity == null){
				// A null identity is sent as an empty string argument.
				return SendCommandResponse(command, "EXTERNAL", "");
			}
			return SendCommandResponse(command, "EXTERNAL", identity);
		}

		private ImapResponse AuthenticateOAuth(string accessToken) {
			const string command = "AUTHENTICATE";
			// Authenticate passes its password argument here, and it is sent unchanged as the
			// XOAUTH2 argument.
			return SendCommandResponse(command, "XOAUTH2", accessToken);
		}

		/// <summary>
		/// Waits for the server's continuation, then sends the Base64 of authorisation id, NUL,
		/// user, NUL, password. A user name without NUL gets one added in front, so 'user' and 'pw'
		/// encode '\0user\0pw'. A name that already contains NUL, such as 'admin\0user', is used as
		/// given. The logged line shows one asterisk per encoded character.
		/// </summary>
		private ImapResponse AuthenticatePlain(string userName, string password) {
			const string command = "AUTHENTICATE";
			string commandLine = WriteCommand(null, command, "PLAIN");
			ImapResponse response = ReadResponse(command, ImapResponseKind.Continuation, commandLine, false);
			ProcessResponse(null, response);
			if(userName.IndexOf('\0') < 0) {
				userName = '\0' + userName;
			}
			var data = encoding.GetBytes(userName + '\0' + password);
			var encoded = Convert.ToBase64String(data, 0, data.Length);
			WriteLine(encoded, "".PadRight(encoded.Length, '*'));
			response = ReadResponse(command, ImapResponseKind.Tagged, commandLine, false);
			ProcessResponse(command, response);
			return response;
		}

		/// <summary>
		/// Runs the DIGEST-MD5 exchange. The first continuation holds the challenge used to build
		/// the reply, and the second holds the server's proof, which must verify or the method
		/// throws. An empty line then finishes the exchange before the tagged result is read.
		/// Cryptographic errors are rethrown as an ImapException with OperationFailure status.
		/// </summary>
		private ImapResponse AuthenticateDigestMD5(string userName, string password) {
			try {
				const string command = "AUTHENTICATE";
				string commandLine = WriteCommand(null, command, "DIGEST-MD5");
				ImapResponse response = ReadResponse(command, ImapResponseKind.Continuation, commandLine, false);
				ProcessResponse(null, response);
				DigestMd5Client digest = new DigestMd5Client(response.Description, "imap");
				string reply = digest.CreateResponse(userName, password);
				WriteLine(reply);
				response = ReadResponse(command, ImapResponseKind.Continuation, commandLine, false);
				ProcessResponse(null, response);
				if(!digest.VerifyServerResponse(response.Description)) {
					throw new ImapException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure);
				}
				WriteLine("");
				response = ReadResponse(command, ImapResponseKind.Tagged, commandLine, false);
				ProcessResponse(command, response);
				return response;
			}
			catch(CryptographicException ex) {
				throw new ImapException(ex.Message, ex, MailClientExceptionStatus.OperationFailure);
			}
		}
	}
}
