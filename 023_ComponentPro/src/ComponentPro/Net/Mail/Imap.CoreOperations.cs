/*
 * Implements the core IMAP steps behind connecting, disconnecting, capability discovery, TLS
 * upgrade, fetching, section download, message upload and login. ConnectCore opens the connection,
 * optionally starts TLS at once, reads the greeting, parses capabilities and may upgrade with
 * STARTTLS. ParseCapabilities keeps the raw capability text in c_NTA and reduces it to the feature
 * mask c_BPE and the method arrays c_ZOE and c_APE, which UploadMessage and AuthenticateCore
 * consult later. Fetching builds a FETCH item list from the bit mask parts in SendFetch, and
 * ExtractMessageData filters the returned items by that same mask. Several methods bracket their
 * work with c_LME and c_PME and pass failures to c_AMD before rethrowing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Mail;
using ComponentPro.Security;

namespace ComponentPro.Net.Mail {
	public partial class Imap {
		#region Private Methods
		/// <summary>
		/// Connects this component to an e-mail server and returns the server login banner.
		/// </summary>
		/// <param name="hostName">Specifies host name of the e-mail server.</param>
		/// <param name="port">Specifies port of the e-mail server.</param>
		/// <param name="sslConfig">TLS/SSL settings.</param>
		/// <param name="securityMode">Security mode of the connection.</param>
		/// <param name="asyncOperation">Asynchronous operation used for raising events.</param>
		/// <returns>Server response.</returns>
		/// <exception cref="ImapException">An error occurred while connecting the e-mail server.</exception>
		private string ConnectCore(string hostName, int port, SslConfig sslConfig, SecurityMode securityMode, AsyncOperation asyncOperation) {
			c_LME();
			try {
				try {
					// The state becomes Connecting before any network work, so a DisconnectCore
					// call made meanwhile only runs c_TT and returns null.
					c_YKE(MailClientState.Connecting);

					c_XKD();
					// A null c_NUD is logged as "NONE". The same value is handed to the new c_VKE
					// on the next line.
					c_NCA(TraceEventType.Information, default(c_LCA), "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", hostName, port, "UltimateMail", GetType().Assembly.GetName().Version, c_NUD != null ? c_NUD.ToString() : "NONE");
					c_W9 = new c_VKE(this, c_NUD);
					c_W9.c_X1(hostName, port);
					this.c_EJA = hostName;
					this.c_OTD = port;
					
					// In implicit mode the TLS handshake runs before any greeting is read. In
					// explicit mode it happens later, through NegotiateTls.
					if (securityMode == SecurityMode.Implicit) {
						c_W9.c_FLE(c_UQE, c_VQE);
						sslConfig = PrepareSslConfig(sslConfig, asyncOperation);
						try {
							c_W9.c_HLE(sslConfig);
						} catch (c_A1D certificateError) {
							string tlsData = certificateError.Data["TlsData"] as string;
							if (tlsData != null) {
								if (tlsData.StartsWith("* BY", StringComparison.Ordinal)) {
									throw new ImapException("The connection has been refused when SSL negotiation was in progress.", certificateError, MailClientExceptionStatus.InvalidResponse);
								} else if (tlsData.StartsWith("* ", StringComparison.Ordinal)) {
									throw new ImapException("You are trying to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Please try again with the explicit security mode instead.", certificateError, MailClientExceptionStatus.InvalidResponse);
								}
							}
							throw new c_A1D(certificateError.Message, certificateError);
						}
						// c_GPE is set only after a completed handshake. NegotiateTls sets it the
						// same way.
						c_GPE = true;
					}
					
					// The loop keeps calling c_YKD until c_V1 returns true, and only then is the
					// greeting read.
					while (!c_W9.c_V1(1000000)) {
						c_YKD();
					}
					ImapResponse response = c_RME(null, c_JME.c_T2, null, false);
					c_ZKE((string)null, response);
					// On a BYE greeting the connection is dropped and c_W9 cleared before
					// throwing. The outer catch still runs c_TT and c_AMD.
					if (response.c_JLE("BYE") != null) {
						c_W9.c_WKE();
						c_W9 = null;
						throw new ImapException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
					}
					// An OK greeting is preferred and PREAUTH is accepted in its place. Any other
					// greeting closes the connection and throws InvalidResponse.
					ImapResponseLine okLine = response.c_JLE("OK");
					if (okLine == null) {
						okLine = response.c_JLE("PREAUTH");
					}
					if (okLine == null) {
						c_W9.c_WKE();
						c_W9 = null;
						throw new ImapException("Unexpected IMAP response.", MailClientExceptionStatus.InvalidResponse);
					}
					// A PREAUTH greeting sets c_YTD. AuthenticateCore and ParseCapabilities can
					// set it too.
					if (response.c_JLE("PREAUTH") != null) {
						c_YTD = true;
					}
					// Ready is set before capability parsing, which sends a CAPABILITY command
					// when the greeting has no capability list.
					c_YKE(MailClientState.Ready);
					// A greeting such as "* OK [CAPABILITY IMAP4rev1 IDLE] ready" supplies the
					// list directly. Passing null makes ParseCapabilities query the server
					// instead.
					ImapResponseLine capabilityLine = response.c_JLE("OK", "CAPABILITY");
					if (capabilityLine != null) {
						ParseCapabilities(capabilityLine.Parameters);
					} else {
						ParseCapabilities(null);
					}
					c_VOE = true;
					// Explicit mode upgrades only after the plain-text capabilities are known.
					// NegotiateTls then replaces them with the list read over the encrypted
					// channel.
					if (securityMode == SecurityMode.Explicit) {
						NegotiateTls(sslConfig);
					}
					c_GUD = okLine.Description;
					if (String.IsNullOrEmpty(c_GUD)) {
						c_GUD = okLine.Parameters;
					}
					c_PME();
					return okLine.Description == null || okLine.Description.Length == 0 ? okLine.Parameters : okLine.Description;
				} catch (System.Net.Sockets.SocketException socketError) {
					c_TT();
					throw new ImapException(socketError.Message, socketError, MailClientExceptionStatus.SocketError);
				} catch (ProxySocketException proxyError) {
					c_TT();
					MailClientExceptionStatus status;
					// Proxy statuses without their own mail status fall back to SocketError.
					switch (proxyError.Status) {
					case ProxySocketExceptionStatus.ConnectionFailed:
						status = MailClientExceptionStatus.ConnectionFailed;
						break;
					case ProxySocketExceptionStatus.HostNotFound:
						status = MailClientExceptionStatus.UnknownHost;
						break;
					case ProxySocketExceptionStatus.ProxyHostNotFound:
						status = MailClientExceptionStatus.UnknownProxyHost;
						break;
					case ProxySocketExceptionStatus.ConnectionClosed:
						status = MailClientExceptionStatus.ConnectionClosed;
						break;
					default:
						status = MailClientExceptionStatus.SocketError;
						break;
					}
					throw new ImapException(proxyError.Message, proxyError, status);
				} catch {
					c_TT();
					throw;
				}
			} catch (Exception ex) {
				c_AMD(ex);
				throw;
			}
		}

		/// <summary>
		/// Disconnects this component from the e-mail server.
		/// </summary>
		private string DisconnectCore() {
			// A connect still in progress is abandoned through c_TT without c_LME, and the method
			// returns null.
			if (c_KX == MailClientState.Connecting) {
				c_TT();
				return null;
			}
			c_LME();
			try {
				// When already disconnected, the method returns an empty string after c_PME.
				if (c_KX == MailClientState.Disconnected) {
					c_PME();
					return "";
				}
				ImapResponse response;
				try {
					try {
						// LOGOUT is sent only in the Ready state. Its reply description is the
						// return value, and c_DPE is cleared so no folder counts as selected.
						// InvalidOperationException and ImapException from the logout are
						// swallowed, and the finally block always runs c_TT, so the connection
						// closes even when LOGOUT fails.
						if (c_KX == MailClientState.Ready) {
							response = c_OME("LOGOUT");
							c_RKE();
							c_DPE = null;
							return response.Description;
						}
					} catch (InvalidOperationException) {
					} catch (ImapException) {
					}
				} finally {
					c_TT();
				}
				// An empty string is returned when the state was not Ready or the logout failed.
				return "";
			} catch (Exception ex) {
				c_AMD(ex);
				throw;
			}
		}

		/// <summary>
		/// Searches c_NTA for capability as a whole space-separated token, optionally followed by
		/// "=value". Returns null when absent. Otherwise it returns the values of every occurrence
		/// joined by spaces, and a bare token adds an empty value. With c_NTA "IMAP4rev1 AUTH=PLAIN
		/// AUTH=XOAUTH2 IDLE", "AUTH" yields "PLAIN XOAUTH2" and "IDLE" yields "", which is
		/// non-null and so still means present.
		/// </summary>
		private string FindCapability(string capability) {
			// The capability is inserted as regex text unescaped, so callers escape special
			// characters themselves, as with "LITERAL\\+". The anchors keep "AUTH" from matching
			// inside "XAUTH" or "AUTHX".
			string pattern = String.Format(CultureInfo.InvariantCulture, "(?:^|\\x20){0}(?:$|\\x20|=([^\\x20]*))", capability);
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match match = regex.Match(c_NTA);
			if (!match.Success) {
				return null;
			}
			StringBuilder values = new StringBuilder();
			do {
				if (values.Length > 0) {
					values.Append(' ');
				}
				values.Append(match.Groups[1].Value);
			} while ((match = match.NextMatch()).Success);
			return values.ToString();
		}

		/// <summary>Parses available features from the response.</summary>
		/// <param name="capabilities">Text containing list of available IMAP server's features (delimited by spaces).</param>
		private void ParseCapabilities(string capabilities) {
			// With null input a CAPABILITY command is sent and an untagged CAPABILITY line is
			// required. Without one the method throws InvalidResponse.
			if (capabilities == null) {
				ImapResponse response = c_OME("CAPABILITY");
				ImapResponseLine line = response.c_JLE("CAPABILITY", (string)null);
				if (line == null || line.Parameters == null) {
					throw new ImapException(String.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "CAPABILITY"), MailClientExceptionStatus.InvalidResponse);
				}
				capabilities = line.Parameters;
			}
			// c_NTA must be stored before any FindCapability call, because FindCapability searches
			// it.
			c_NTA = capabilities;

			ImapFeatures features = 0;
			if (FindCapability("UIDPLUS") != null) {
				features |= ImapFeatures.UniqueIdPlus;
			}
			if (FindCapability("IDLE") != null) {
				features |= ImapFeatures.Idle;
			}
			if (FindCapability("LITERAL\\+") != null) {
				features |= ImapFeatures.LiteralPlus;
			}
			if (FindCapability("XLIST") != null) {
				features |= ImapFeatures.Xlist;
			}

			// LOGINDISABLED sets c_CPE and omits ClearText. Otherwise ClearText comes first in the
			// method list.
			ArrayList methods = new ArrayList();
			if (FindCapability("LOGINDISABLED") != null) {
				this.c_CPE = true;
			} else {
				methods.Add(ImapAuthenticationMethod.ClearText);
				this.c_CPE = false;
			}
			string auth = FindCapability("AUTH");
			if (auth != null) {
				// Padding with spaces lets IndexOf match whole tokens only. "PLAIN XOAUTH2"
				// becomes " PLAIN XOAUTH2 " and adds SaslPlain and OAuth20. The list order follows
				// these checks, not the server's order.
				auth = " " + auth.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (auth.IndexOf(" CRAM-MD5 ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslCramMD5);
				}
				if (auth.IndexOf(" DIGEST-MD5 ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslDigestMD5);
				}
				if (auth.IndexOf(" PLAIN ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslPlain);
				}
				if (auth.IndexOf(" LOGIN ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslLogin);
				}
				if (auth.IndexOf(" EXTERNAL ") >= 0) {
					methods.Add(ImapAuthenticationMethod.External);
				}
				if (auth.IndexOf(" NTLM ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslNtlm);
				}
				if (auth.IndexOf(" GSSAPI ") >= 0) {
					methods.Add(ImapAuthenticationMethod.SaslGssApi);
				}
				if (auth.IndexOf(" XOAUTH2 ") >= 0) {
					methods.Add(ImapAuthenticationMethod.OAuth20);
				}
			}
			string compress = FindCapability("COMPRESS");
			if (compress != null) {
				compress = " " + compress.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (compress.IndexOf(" DEFLATE ") >= 0) {
					features |= ImapFeatures.Compression;
				}
			}
			// c_BPE is replaced rather than merged, so features seen before STARTTLS or login are
			// dropped when capabilities are parsed again. c_APE starts as a separate array with
			// the same methods as c_ZOE.
			c_BPE = features;
			this.c_ZOE = (ImapAuthenticationMethod[])methods.ToArray(typeof(ImapAuthenticationMethod));
			this.c_APE = (ImapAuthenticationMethod[])this.c_ZOE.Clone();
			// This only sets c_YTD and never clears it.
			if (FindCapability("PREAUTH") != null) {
				c_YTD = true;
			}
		}

		/// <summary>
		/// Starts TLS/SSL negotiation.
		/// </summary>
		/// <exception cref="ImapException"></exception>
		private void StartTlsCore(SslConfig sslConfig) {
			// Unlike ConnectCore, c_PME runs in a finally block, so it follows both success and
			// failure.
			c_LME();
			try {
				try {
					c_UKE();
					NegotiateTls(sslConfig);
				} catch (Exception ex) {
					c_AMD(ex);
					throw;
				}
			} finally {
				c_PME();
			}
		}

		/// <summary>Substitutes empty values for default values, initializes the common name 
		/// and the certificate event handlers.</summary>
		private SslConfig PrepareSslConfig(SslConfig sslConfig, AsyncOperation asyncOperation) {
			// Without a configuration, the one obtained from c_GRE is used. An empty CommonName
			// falls back to ServerName, and both certificate callbacks are wired to this component
			// through asyncOperation.
			if (sslConfig == null) {
				sslConfig = c_GRE.GetSslConfig();
			} else {
				sslConfig = sslConfig.GetSslConfig();
			}
			if (sslConfig.CommonName == null || sslConfig.CommonName.Length == 0) {
				sslConfig.CommonName = this.ServerName;
			}
			sslConfig.c_MGE = new c_K8D(asyncOperation, this, new EventHandler<CertificateRequiredEventArgs>(OnCertificateRequired));
			sslConfig.c_AFE = new c_H8D(asyncOperation, this, new EventHandler<CertificateReceivedEventArgs>(OnCertificateReceived));
			return sslConfig;
		}

		private void NegotiateTls(SslConfig sslConfig) {
			// Uses c_TBA rather than the caller's asyncOperation. The STARTTLS command goes
			// through c_OME before the handshake, and capabilities are queried afresh afterwards.
			sslConfig = PrepareSslConfig(sslConfig, c_TBA);
			c_OME("STARTTLS");
			c_W9.c_HLE(sslConfig);
			ParseCapabilities(null);
			c_GPE = true;
		}

		/// <summary>
		/// Sends LIST "" name and uses only the first LIST line. When there is none, or it has no
		/// parameters, the method returns null.
		/// </summary>
		private Folder ListFolder(string folderName, bool checkResponse) {
			string command = "LIST";
			ImapResponse response = c_OME(checkResponse, command, "", c_EME.c_NLE(folderName));
			ImapResponseLine line = response.c_JLE(command, (string)null);
			if (line == null || line.Parameters == null) {
				return null;
			}
			c_CME list = c_CME.c_DOA(line.Parameters, response, c_DAA);
			Folder folder = Folder.c_OLE(list, command);
			return folder;
		}

		/// <summary>
		/// parts is either one of two special values or a bit mask. c_PRE requests only the header,
		/// and c_QRE the whole message with an optional partial range. Otherwise 0x02 adds UID,
		/// 0x04 RFC822.SIZE, 0x08 FLAGS and 0x10 INTERNALDATE. When all of 0x31F is present the
		/// full header is added, or else ENVELOPE when all of 0x11F is present. 0x400 or 0x800 adds
		/// BODY.
		/// </summary>
		private ImapResponse SendFetch(ImapMessageSet set, int parts, uint uidValidity, bool ignoreMissing, string range) {
			StringBuilder items;
			if (parts == c_PRE) {
				if (set.c_BLA == c_PLE.c_QLE) {
					items = new StringBuilder("(UID BODY.PEEK[HEADER])");
				} else {
					items = new StringBuilder("(BODY.PEEK[HEADER])");
				}
			} else if (parts == c_QRE) {
				StringBuilder builder = new StringBuilder();
				builder.Append('(');
				if (set.c_BLA == c_PLE.c_QLE) {
					builder.Append("UID ");
				}
				builder.Append("BODY");
				// BODY[] without PEEK lets the server set the \Seen flag. The range is appended as
				// "<range>" for a partial fetch.
				if (Config.DontSetSeenFlagAfterDownload) {
					builder.Append(".PEEK");
				}
				builder.Append("[]");
				if (range != null) {
					builder.Append('<');
					builder.Append(range);
					builder.Append('>');
				}
				builder.Append(')');
				items = builder;
			} else  {
				StringBuilder builder = new StringBuilder();
				builder.Append('(');
				// A UID-based set always requests UID, so its results can be matched by UID.
				if ((parts & 0x02) == 0x02 || set.c_BLA == c_PLE.c_QLE) {
					builder.Append("UID ");
				}
				if ((parts & 0x04) == 0x04) {
					builder.Append("RFC822.SIZE ");
				}
				if ((parts & 0x08) == 0x08) {
					builder.Append("FLAGS ");
				}
				if ((parts & 0x10) == 0x10) {
					builder.Append("INTERNALDATE ");
				}
				if ((parts & 0x31F) == 0x31F) {
					builder.Append("BODY.PEEK[HEADER] ");
				} else if ((parts & 0x11F) == 0x11F) {
					builder.Append("ENVELOPE ");
				}
				if ((parts & 0x400) == 0x400 || (parts & 0x800) == 0x800) {
					builder.Append("BODY ");
				}
				// When no item was chosen, RFC822.SIZE keeps the list from being empty. The
				// trailing space is then replaced by ')', so parts 0x1E yields "(UID RFC822.SIZE
				// FLAGS INTERNALDATE)" and parts 0 yields "(RFC822.SIZE)".
				if (builder.Length == 1) {
					builder.Append("RFC822.SIZE ");
				}
				builder[builder.Length-1] = ')';
				items = builder;
			}

			StringBuilder setText = set.c_RLE(uidValidity);
			string command;
			if (set.c_BLA == c_PLE.c_QLE) {
				command = "UID FETCH";
			} else {
				command = "FETCH";
			}
			string commandId = c_QME(null, command, setText, items);
			ImapResponse response = c_RME(command, c_JME.c_XHA, commandId, false);
			bool checkResponse = true;
			// With ignoreMissing, a NO reply with exactly this expunge text is passed to c_ZKE
			// unchecked. Any other NO is still checked.
			if (ignoreMissing && response.Code == ImapResponseCode.No && response.Description == "Some messages in the mailbox had previously been expunged and could not be returned.") {
				checkResponse = false;
			}
			c_ZKE(command, response, checkResponse);
			return response;
		}

		private void FetchMessages(ImapMessageCollection messages, ImapMessageSet set, int parts, uint uidValidity, bool ignoreMissing, string range, long partialOffset) {
			ImapResponse response = SendFetch(set, parts, uidValidity, ignoreMissing, range);
			ExtractMessageData(messages, response, parts, uidValidity, c_DAA, partialOffset);
			// After the first pass, c_ULE(parts) is asked for a further set. A non-null set is
			// fetched once more, and a set still returned after that is an error unless
			// ignoreMissing is set.
			set = messages.c_ULE(parts);
			if (set != null) {
				response = SendFetch(set, parts, uidValidity, ignoreMissing, range);
				ExtractMessageData(messages, response, parts, uidValidity, c_DAA, partialOffset);
			}
			set = messages.c_ULE(parts);
			if (set != null && !ignoreMissing) {
				throw new ImapException("One or more messages missing.", MailClientExceptionStatus.ParsingError);
			}
		}

		private void FetchTextParts(ImapMessageCollection messages, int parts) {
			// Runs only when bit 0x400 is in parts.
			if ((parts & 0x400) != 0x400) {
				return;
			}
			StringBuilder command = new StringBuilder();
			for (int index = 0; index < messages.Count; index++) {
				ImapMessage message = messages[index];
				int inboxIndex = message.MessageInboxIndex;
				string plainText = null, htmlText = null;
				bool failed = false;
				foreach (ImapMessagePart part in message.GetParts()) {
					// Only attachment parts whose c_YRE is "plain" or "html" are fetched. The
					// request is addressed by the message's inbox sequence number, not its UID.
					if (part.Kind == MailMessagePartKind.Attachment) {
						switch (part.c_YRE) {
						case "plain":
							if (plainText != null) {
								continue;
							}
							break;
						case "html":
							if (htmlText != null) {
								continue;
							}
							break;
						default:
							continue;
						}
						// One builder is reused for each part, so its length is reset before each
						// command is built.
						command.Length = 0;
						command.Append("(BODY");
						if (Config.DontSetSeenFlagAfterDownload) {
							command.Append(".PEEK");
						}
						command.Append('[');
						command.Append(part.c_ZRE);
						command.Append("])");
						ImapResponse response = c_OME(false, "FETCH", inboxIndex, command);
						// A NO with this exact text marks the message as failed and stops its
						// remaining parts. Any other NO, or any BAD, throws.
						switch (response.Code) {
						case ImapResponseCode.No:
							if (response.Description == "Some messages could not be FETCHed (Failure)") {
								failed = true;
								break;
							}
							throw new ImapException(response);
						case ImapResponseCode.Bad:
							throw new ImapException(response);
						}
						if (failed) {
							break;
						}
						ExtractMessagePart(message, part, response, c_DAA);
					}
				}
				// The failed message is removed and index moves back one, so the following message
				// is not skipped. Removing index 2 of 5 makes the former index 3 the next one
				// checked.
				if (failed) {
					messages.RemoveAt(index);
					index--;
				}
			}
		}

		/// <summary>
		/// Lines other than FETCH return null with sequence number 0, and callers skip them. A
		/// FETCH line must parse to exactly two elements: a sequence number of at least 1, and a
		/// nested list of name/value pairs. Anything else throws ParsingError.
		/// </summary>
		private static c_CME ParseFetchLine(ImapResponseLine line, ImapResponse response, Encoding encoding, out int sequenceNumber) {
			if (line.Code != "FETCH") {
				sequenceNumber = 0;
				return null;
			}
			c_CME list = c_CME.c_DOA(line.Parameters, response, encoding);
			if (list.c_OZA != 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			sequenceNumber = c_EME.c_RNA(list.c_WLE(0), -1);
			if (sequenceNumber < 1) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			list = list.c_DME(1) as c_CME;
			if (list == null) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return list;
		}


		/// <summary>
		/// Extracts message part from the IMAP response.
		/// </summary>
		private static void ExtractMessagePart(ImapMessage message, ImapMessagePart part, ImapResponse response, Encoding encoding) {
			// The key "BODY[" + part id + "]" is compared without regard to case. The loop bound
			// skips a trailing name that has no value.
			string sectionKey = "BODY[" + part.c_ZRE + "]";
			foreach (ImapResponseLine line in response.c_AME()) {
				int sequenceNumber;
				c_CME list = ParseFetchLine(line, response, encoding, out sequenceNumber);
				if (list != null) {
					for (int i = 0; i < list.c_OZA-1; i+=2) {
						string name = list.c_WLE(i);
						if (name != null) {
							if (string.Compare(name, sectionKey, true, CultureInfo.InvariantCulture) == 0) {
								object data = list.c_DME(i+1);
								Stream stream = part.c_XLE(data);
								if (stream != null) {
									// The decoded stream is stored under "BODY." plus the
									// upper-cased subtype, for example "BODY.HTML".
									message.c_HME("BODY." + part.c_YRE.ToUpper(CultureInfo.InvariantCulture), stream, false);
								}
							}
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Extracts message data from the IMAP response.
		/// </summary>
		private static void ExtractMessageData(ImapMessageCollection messages, ImapResponse response, int parts, uint uidValidity, Encoding encoding, long partialOffset) {
			foreach (ImapResponseLine line in response.c_AME()) {
				int sequenceNumber;
				c_CME list = ParseFetchLine(line, response, encoding, out sequenceNumber);
				if (list != null) {
					// The message is registered for each FETCH line before any items, so it is
					// recorded even when all its items are filtered out.
					messages.c_HME(sequenceNumber, null, null, parts);
					for (int i = 0; i < list.c_OZA-1; i+=2) {
						string name = list.c_WLE(i);
						if (name != null) {
							name = name.ToUpper(CultureInfo.InvariantCulture);
							// For partial fetches, a name carrying the requested offset is treated
							// as the whole body. With partialOffset 0, "BODY[]<0>" becomes
							// "BODY[]", which is then kept only when parts equals c_QRE.
							if (partialOffset >= 0) {
								if (name.StartsWith("BODY[") || name.StartsWith("BODY.PEEK[]<") || name.StartsWith("RFC822")) {
									if (name.EndsWith("<" + partialOffset + ">")) {
										name = "BODY[]";
									}
								}
							}
							object value = list.c_DME(i+1);
							switch (name) {
							case "UID":
								// A UID of 0 or an unparsable UID throws. A valid one is stored as
								// the string c_YLE builds from uidValidity and the UID.
								uint uid = c_EME.c_M8(c_CME.c_G3A(value, c_MW.c_YW), 0);
								if (uid == 0) {
									throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
								}
								value = ImapMessageSet.c_YLE(uidValidity, uid);
								break;
							case "RFC822.SIZE":
								if ((parts & (0x04)) != (0x04)) {
									continue;
								}
								break;
							case "FLAGS":
								if ((parts & (0x08)) != (0x08)) {
									continue;
								}
								break;
							case "INTERNALDATE":
								if ((parts & (0x10)) != (0x10)) {
									continue;
								}
								break;
							case "BODY[HEADER]":
							case "BODY.PEEK[HEADER]":
							case "RFC822.HEADER":
								// Header data is kept for the full-header mask or the c_PRE mode,
								// matching what SendFetch requests. Names not listed here are
								// skipped.
								if ((parts & 0x31F) != 0x31F && parts != c_PRE) {
									continue;
								}
								break;
							case "ENVELOPE":
								if ((parts & 0x11F) != 0x11F) {
									continue;
								}
								break;
							case "BODY":
								if ((parts & 0x400) != 0x400 && (parts & 0x800) != 0x800) {
									continue;
								}
								break;
							case "BODY[]":
							case "BODY.PEEK[]":
							case "RFC822":
								if (parts != c_QRE) {
									continue;
								}
								break;
							default:
								continue;
							}
							messages.c_HME(sequenceNumber, name, value, parts);
						}
					}
				}
			}
		}

		/// <summary>Retrieves a whole body section of an e-mail message from the server.</summary>
		/// <param name="set">Message whose body section is to be retrieved.</param>
		/// <param name="partId">Part identification string of the message body section.</param>
		/// <param name="partial">Whether the section is retrieved in chunks.</param>
		/// <param name="target">Stream the decoded section is written to.</param>
		private bool DownloadPart(ImapMessageSet set, string partId, bool partial, Stream target)
		{
			// The target is wrapped through the part's c_GSE before writing. A selected folder,
			// c_DPE, is required, because its UidValidity is needed to format the set.
			var part = ImapMessagePart.c_ZLE(partId);
			target = part.c_GSE.c_ANE(target);
			c_LME();
			try
			{
				c_NME();
				if(c_DPE == null)
				{
					throw new InvalidOperationException("No folder is selected.");
				}
				// In partial mode each request asks for at most 65536 bytes from offset. For
				// example, BODY.PEEK[1]<0.65536> is answered as "BODY[1]<0>", and a full chunk
				// moves offset to 65536 and sends another request.
				var offset = 0;
				const int size = 65536;
				while(true)
				{
					var wrapper = new StringBuilder();
					wrapper.Append("BODY");
					// PEEK is always used, so downloading never sets \Seen here, whatever the
					// configuration says.
					wrapper.Append(".PEEK");
					wrapper.Append('[');
					wrapper.Append(part.c_ZRE);
					wrapper.Append(']');

					if(partial)
					{
						wrapper.Append('<');
						wrapper.Append(offset.ToString(CultureInfo.InvariantCulture));
						wrapper.Append('.');
						wrapper.Append(size.ToString(CultureInfo.InvariantCulture));
						wrapper.Append('>');
					}

					var uidValidity = (uint)c_DPE.UidValidity;
					var command = set.c_RLE(uidValidity);
					var type = set.c_BLA == c_PLE.c_QLE ? "UID FETCH" : "FETCH";
					var response = c_OME(type, command, wrapper);

					var sectionKey = "BODY[" + part.c_ZRE + "]";
					if(partial)
					{
						sectionKey += "<" + offset.ToString(CultureInfo.InvariantCulture) + ">";
					}
					var requestedSection = sectionKey.ToUpper(CultureInfo.InvariantCulture);
					var isHeader = requestedSection.IndexOf("[HEADER.FIELDS") >= 0;
					var readMore = false;
					
					foreach(var line in response.c_AME())
					{
						int dummy;
						var container = ParseFetchLine(line, response, c_DAA, out dummy);
						if(container != null)
						{
							for(var i = 0; i < container.c_OZA - 1; i += 2)
							{
								var name = container.c_WLE(i);
								if(name != null)
								{
									// For HEADER.FIELDS sections, a name that is a prefix of the
									// key starts a scan to the "]" token, and the element after it
									// is taken as the data. If no "]" is found, the item scan
									// stops.
									if(isHeader)
									{
										if(sectionKey.StartsWith(name))
										{
											i++;
											sectionKey = null;
											for(; i < container.c_OZA - 1; i++)
											{
												name = container.c_WLE(i);
												if(name == "]")
												{
													sectionKey = name;
													break;
												}
											}
											if(sectionKey == null)
											{
												break;
											}
										}
									}
									if(string.Compare(name, sectionKey, true, CultureInfo.InvariantCulture) == 0)
									{
										var data = container.c_DME(i + 1);
										var bytes = data as byte[];
										// A non-empty string or other value, such as NIL, makes
										// the method return false. An empty string counts as zero
										// bytes.
										if(bytes == null)
										{
											if(data as string != string.Empty)
											{
												return false;
											}
											bytes = new byte[0];
										}
										target.Write(bytes, 0, bytes.Length);
										// In partial mode, only an empty chunk ends the download
										// with success. A chunk with data advances the offset and
										// restarts the loop.
										if(partial && bytes.Length > 0)
										{
											offset += Math.Min(size, bytes.Length);
											readMore = true;
											break;
										}
										target.Close();
										return true;
									}
								}
							}
						}
						if(readMore)
						{
							break;
						}
					}
					if(!readMore)
					{
						break;
					}
				}
				// Reached when no matching item was found in a response.
				return false;
			}
			catch(Exception x)
			{
				c_AMD(x);
				throw;
			}
			finally
			{
				c_PME();
			}

		}

		/// <summary>
		/// Uploads message to the IMAP mailbox directly using messages original format (RFC2822 MIME). Returns 
		/// union of the UIDVALIDITY and UID value of the uploaded message or null if UIDPLUS
		/// is not available.
		/// </summary>
		private string UploadMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime date, string[] keywords) {
			// The folder must be non-empty and input non-null. The date and flags are formatted
			// through c_EME and sent with the stream in one APPEND command.
			if (folder == null) {
				throw new ArgumentNullException("folder");
			}
			if (folder.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}
			if (input == null) {
				throw new ArgumentNullException("input");
			}
			c_EME.c_BNE(keywords);
			string dateText = c_EME.c_CNE(date);
			StringBuilder flagsText = c_EME.c_DNE(flags, keywords);
			string command = "APPEND";
			ImapResponse response = c_OME(command, c_EME.c_NLE(folder), flagsText, dateText, input);
			// The UID is reported only when UIDPLUS is set in both c_BPE and c_FQE. Otherwise the
			// method returns null after a successful APPEND.
			if (((long)c_BPE & (long)c_FQE & (long)ImapFeatures.UniqueIdPlus) == 0L) {
				return null;
			}
			ImapResponseLine line = response.c_JLE("OK", "APPENDUID");
			if (line == null || line.Parameters == null) {
				throw new ImapException(String.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "APPENDUID"), MailClientExceptionStatus.InvalidResponse);
			}
			// The reply "[APPENDUID 38505 3955]" gives list elements "38505" and "3955", and the
			// result is c_YLE(38505, 3955). A zero or unparsable value throws.
			c_CME list = c_CME.c_DOA(line.Parameters, response, c_DAA);
			if (list.c_OZA < 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			uint uidValidity = c_EME.c_M8(list.c_WLE(0), 0);
			uint uid = c_EME.c_M8(list.c_WLE(1), 0);
			if (uidValidity == 0 || uid == 0) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return ImapMessageSet.c_YLE(uidValidity, uid);
		}

		private string UploadMessage(string folder, c_ENE message, ImapMessageFlags flags, string[] keywords) {
			if (message == null) {
				throw new ArgumentNullException("message");
			}
			// A missing date is set to the current local time and a missing identifier is filled
			// in, so the passed message is changed. That date is also sent as the APPEND date.
			if (message.c_RSE == null) {
				message.c_RSE = new MailDateTime(DateTime.Now);
			}
			if (message.c_SSE == null) {
				message.c_SSE = new MessageIdentifier();
			}
			MemoryStream stream = new MemoryStream();
			message.c_OMA(stream);
			// The stream is rewound so the upload starts from the first serialized byte.
			stream.Position = 0;
			return UploadMessage(folder, stream, flags, message.c_RSE, keywords);
		}

		/// <summary>
		/// Authenticates the user with the specified method and enables compression when available.
		/// </summary>
		private void AuthenticateCore(string userName, string password, ImapAuthenticationMethod method, c_C1 authenticationContext) {
			ImapResponse response;
			// NTLM and GSSAPI share one helper that also takes authenticationContext, and OAuth20
			// passes only password as its token. An unknown method throws before anything is
			// stored.
			switch (method) {
			case ImapAuthenticationMethod.SaslPlain:
				response = c_GNE(userName, password);
				break;
			case ImapAuthenticationMethod.SaslLogin:
				response = c_HNE(userName, password);
				break;
			case ImapAuthenticationMethod.SaslDigestMD5:
				response = c_JNE(userName, password);
				break;
			case ImapAuthenticationMethod.SaslCramMD5:
				response = c_KNE(userName, password);
				break;
			case ImapAuthenticationMethod.SaslNtlm:
			case ImapAuthenticationMethod.SaslGssApi:
				response = c_MNE(method, userName, password, authenticationContext);
				break;
			case ImapAuthenticationMethod.ClearText:
				response = LoginClearText(userName, password);
				break;
			case ImapAuthenticationMethod.External:
				response = AuthenticateExternal(userName);
				break;
			case ImapAuthenticationMethod.OAuth20:
				response = c_ONE(password);
				break;
			default:
				throw new ArgumentException("Unknown authentication method.", "method");
			}

			// These assignments run only after the chosen exchange returned. Capabilities come
			// from an untagged CAPABILITY line or an OK [CAPABILITY] code, and when neither is
			// present the earlier list stays.
			this.c_NBA = userName;
			ImapResponseLine line = response.c_JLE("CAPABILITY", (string)null);
			if (line == null) {
				line = response.c_JLE("OK", "CAPABILITY");
			}
			if (line != null) {
				ParseCapabilities(line.Parameters);
			}
			this.c_YTD = true;

			// COMPRESS DEFLATE is tried only when Compression is set in both c_BPE and c_FQE. The
			// reply is passed unchecked, and the stream switches through c_Q9C only on OK, so a
			// refusal leaves the connection uncompressed.
			if (((long)c_BPE & (long)c_FQE & (long)ImapFeatures.Compression) != 0L) {
				string command = "COMPRESS";
				string commandId = c_QME(null, command, "DEFLATE");
				ImapResponse compressResponse = c_RME(command, c_JME.c_XHA, commandId, false);
				c_ZKE(command, compressResponse, false);
				if (compressResponse.Code == ImapResponseCode.Ok) {
					c_W9.c_Q9C();
				}
			}
		}

		/// <summary>
		/// Performs clear text LOGIN authentication.
		/// </summary>
		private ImapResponse LoginClearText(string userName, string password) {
			const string liner = "LOGIN";
			string commandId = null;
			// The logged form replaces the password with asterisks of the same length, so "secret"
			// appears as "******". The real credentials go as separate arguments, and a null
			// password throws here before anything is sent.
			string logText = "LOGIN " + userName + " " + "".PadRight(password.Length, '*');
			commandId = c_SME(null, liner, logText, userName, password);
			ImapResponse response = c_RME(liner, c_JME.c_XHA, commandId, false);
			c_ZKE(liner, response);
			return response;
		}

		/// <summary>
		/// Performs External authentication.
		/// </summary>
		private ImapResponse AuthenticateExternal(string userName) {
			const string liner = "AUTHENTICATE";
			// A null user name is sent as an empty argument instead.
			if (userName == null) {
				return c_OME(liner, "EXTERNAL", "");
			}
			return c_OME(liner, "EXTERNAL", userName);
		}
		#endregion
	}
}
