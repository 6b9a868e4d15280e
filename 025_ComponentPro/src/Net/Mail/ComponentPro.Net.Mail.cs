/*
 * Part of an IMAP client class: it downloads message parts and whole messages, turns FETCH
 * response lines into name/value nodes, picks and runs an authentication method, and guards each
 * operation with a busy flag. The private synchronous workers call Lock, check the connection or
 * login state, send a command, scan the response's FETCH lines through GetNode, and call Unlock in
 * a finally block. Exceptions go through ProcessException for logging before they are rethrown.
 * Shared state includes the selected folder, the server's advertised authentication methods, the
 * supported and enabled extension flags, and the counter that names each command.
 */
namespace ComponentPro.Net.Mail {
	public partial class Imap : System.ComponentModel.Component, INetClient, ComponentPro.IAsyncProvider, ComponentPro.Diagnostics.ITraceSource {
		/// <summary>
		/// Fetches one MIME part of the selected folder's messages by section and writes its
		/// decoded bytes to output, either in one request or in 64 KiB partial fetches. Returns
		/// false when the response has no matching item, or when its value is neither a byte array
		/// nor an empty string. A folder must be selected and the session authenticated.
		/// </summary>
		private bool DownloadMessagePart(ComponentPro.Net.Mail.ImapMessageIdCollection messageSet, string partId, bool chunked, System.IO.Stream output) {
			ComponentPro.Net.Mail.ImapMessagePart part = ComponentPro.Net.Mail.ImapMessagePart.FromSectionId(partId);
			// From here on, output is a decoding stream for the part's content transfer encoding,
			// so every write below is decoded, and the Close call below closes this wrapper.
			output = part.ContentTransferEncoding.CreateDecodingStream(output);
			Lock();
			try {
				CheckAuthenticated();
				if (_selectedFolder == null) {
					throw new System.InvalidOperationException("No folder is selected.");
				}
				// Chunked example for a 150000-byte part: requests at offsets 0, 65536 and 131072
				// return 65536, 65536 and 18928 bytes, the next request at 150000 returns nothing,
				// and the loop ends.
				int offset = 0;
				int chunkSize = 65536;
				while (true) {
					// The item is rebuilt on every pass, e.g. "BODY.PEEK[1.2]<65536.65536>"; under
					// the IMAP standard PEEK leaves the \Seen flag unchanged.
					System.Text.StringBuilder item = new System.Text.StringBuilder();
					item.Append("BODY");
					item.Append(".PEEK");
					item.Append("[");
					item.Append(part.Section);
					item.Append("]");
					if (chunked) {
						item.Append("<");
						item.Append(offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
						item.Append(".");
						item.Append(chunkSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
						item.Append(">");
					}
					uint validity = (uint)_selectedFolder.UidValidity;
					// The sequence set is rebuilt on each pass from the folder's current
					// UIDVALIDITY.
					System.Text.StringBuilder sequence = messageSet.GetSequence(validity);
					// UID FETCH is used when the set holds unique IDs, and plain FETCH when it
					// holds sequence numbers.
					string command = messageSet.Type == ComponentPro.Net.Mail.ImapIdType.UniqueID ? "UID FETCH" : "FETCH";
					ComponentPro.Net.Mail.ImapResponse response = Execute(command, new object[] { sequence, item });
					// The server reports the item without PEEK and with only the starting offset,
					// e.g. "BODY[1.2]<65536>", so the key to look for is built in that form.
					string key = "BODY[" + part.Section + "]";
					if (chunked) {
						key = key + "<" + offset.ToString(System.Globalization.CultureInfo.InvariantCulture) + ">";
					}
					// For HEADER.FIELDS sections the server's item name can be split across
					// several tokens, so matching is handled separately below.
					bool headerFields = key.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("[HEADER.FIELDS") >= 0;
					bool found = false;
					object value = null;
					foreach (ComponentPro.Net.Mail.ImapResponseLine line in response.GetLinesInternal()) {
						int id;
						ComponentPro.Net.Mail.ImapNode node = GetNode(line, response, _encoding, out id);
						if (node == null) {
							continue;
						}
						// Items come in name/value pairs at even and odd positions; stopping at
						// Count - 1 ensures i + 1 is a valid index.
						for (int i = 0; i < node.Count - 1; i += 2) {
							string name = node.GetStringNode(i);
							if (name == null) {
								continue;
							}
							// When the key begins with this token, the scan moves forward to the
							// "]" token and uses it as the key, so the value after it is taken. If
							// no "]" follows, key stays null and the scan of this line stops.
							if (headerFields && key.StartsWith(name)) {
								i++;
								key = null;
								while (i < node.Count - 1) {
									name = node.GetStringNode(i);
									if (name == "]") {
										key = name;
										break;
									}
									i++;
								}
								if (key == null) {
									break;
								}
							}
							// The name is matched without regard to case; the value is the node
							// that follows it.
							if (string.Compare(name, key, System.StringComparison.OrdinalIgnoreCase) == 0) {
								value = node.GetNode(i + 1);
								found = true;
								break;
							}
						}
						if (found) {
							break;
						}
					}
					// No matching item in any FETCH line: nothing is written for this pass and the
					// caller gets false.
					if (!found) {
						return false;
					}
					// A literal arrives as a byte array. A string value is accepted only when it
					// is empty, and then counts as zero bytes, which ends a chunked download.
					byte[] data = value as byte[];
					if (data == null) {
						if (value as string != string.Empty) {
							return false;
						}
						data = new byte[0];
					}
					output.Write(data, 0, data.Length);
					// A non-chunked fetch finishes after one write; a chunked fetch finishes on
					// the first empty chunk.
					if (!chunked || data.Length <= 0) {
						output.Close();
						return true;
					}
					// The offset moves by the number of bytes actually received, never by more
					// than chunkSize.
					offset += System.Math.Min(chunkSize, data.Length);
				}
			} catch (System.Exception ex) {
				// ProcessException logs the error and may throw an ImapException in its place;
				// otherwise the original exception is rethrown.
				ProcessException(ex);
				throw;
			} finally {
				// Runs on every exit path, including the early returns, so the busy flag taken by
				// Lock is always released.
				Unlock();
			}
		}

		/// <summary>
		/// Downloads a part without chunking. When output is null the bytes are gathered in memory
		/// and returned; when a stream is given the bytes go to it and null is returned. On
		/// failure, failOnError chooses between throwing an ImapException and returning null.
		/// </summary>
		private byte[] GetMessagePartSync(ComponentPro.Net.Mail.ImapMessageIdCollection messageSet, string partId, System.IO.Stream output, bool failOnError) {
			System.IO.MemoryStream buffer;
			if (output == null) {
				output = buffer = new System.IO.MemoryStream();
			} else {
				buffer = null;
			}
			if (!DownloadMessagePart(messageSet, partId, false, output)) {
				if (failOnError) {
					throw new ComponentPro.Net.Mail.ImapException("Error while downloading message part.", ComponentPro.Net.Mail.MailClientExceptionStatus.OperationFailed);
				}
				return null;
			}
			if (buffer != null) {
				return buffer.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Uses Envelope as the default set of fields.
		/// </summary>
		public void GetMessages(ComponentPro.Net.Mail.ImapMessageIdCollection messageSet, System.Action<ComponentPro.Net.Mail.ImapMessage> messageReceiver) {
			GetMessages(messageSet, ImapEnvelopeParts.Envelope, messageReceiver);
		}

		public void GetMessages(ComponentPro.Net.Mail.ImapMessageIdCollection messageSet, ComponentPro.Net.Mail.ImapEnvelopeParts fields, System.Action<ComponentPro.Net.Mail.ImapMessage> messageReceiver) {
			if (messageSet == null) {
				throw new System.ArgumentNullException("messageSet");
			}
			if (messageReceiver == null) {
				throw new System.ArgumentNullException("messageReceiver");
			}
			// Any fields value that includes the Body flag is rejected, even when other flags are
			// combined with it.
			if ((fields & ImapEnvelopeParts.Body) == ImapEnvelopeParts.Body) {
				throw new System.ArgumentException("Retrieving message body parts is not supported in this method.", "fields");
			}
			GetMessageListInternalAction(messageSet, fields, messageReceiver);
		}

		/// <summary>
		/// Creates the file through FileUtil.CreateFile, which uses
		/// InstantiateFilePathAccessDeniedException to build its error. The using block disposes
		/// the stream even if the download throws.
		/// </summary>
		private long GetMessageSync(int messageInboxIndex, string fileName) {
			long size;
			using (System.IO.Stream stream = ComponentPro.FileUtil.CreateFile(fileName, InstantiateFilePathAccessDeniedException)) {
				size = DownloadMessage(messageInboxIndex, stream);
			}
			return size;
		}

		private long GetMessageSync(string uniqueId, string fileName) {
			long size;
			using (System.IO.Stream stream = ComponentPro.FileUtil.CreateFile(fileName, InstantiateFilePathAccessDeniedException)) {
				// -1 for both offset and length asks for the whole message.
				size = GetMessageSync(uniqueId, stream, -1L, -1);
			}
			return size;
		}

		/// <summary>
		/// The whole requested range is fetched into one byte array before anything is written, and
		/// the returned size is that array's length.
		/// </summary>
		private long GetMessageSync(int messageInboxIndex, System.IO.Stream output, long remoteOffset, int length) {
			byte[] data = GetMessageInternal(messageInboxIndex, ImapEnvelopeParts.AllParts, remoteOffset, length);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		private long GetMessageSync(string uniqueId, System.IO.Stream output, long remoteOffset, int length) {
			byte[] data = GetMessageInternal(uniqueId, ImapEnvelopeParts.AllParts, remoteOffset, length);
			output.Write(data, 0, data.Length);
			return data.Length;
		}

		private long GetMessageSync(int messageInboxIndex, string fileName, long remoteOffset, int length) {
			long size;
			using (System.IO.Stream stream = ComponentPro.FileUtil.CreateFile(fileName, InstantiateFilePathAccessDeniedException)) {
				size = GetMessageSync(messageInboxIndex, stream, remoteOffset, length);
			}
			return size;
		}

		private long GetMessageSync(string uniqueId, string fileName, long remoteOffset, int length) {
			long size;
			using (System.IO.Stream stream = ComponentPro.FileUtil.CreateFile(fileName, InstantiateFilePathAccessDeniedException)) {
				size = GetMessageSync(uniqueId, stream, remoteOffset, length);
			}
			return size;
		}

		/// <summary>
		/// Public entry point that loads the message at this index in the folder and parses it as
		/// MIME.
		/// </summary>
		public MimeMessage DownloadMimeMessage(int messageInboxIndex) {
			return GetMimeMessageSync(messageInboxIndex);
		}

		public MimeMessage DownloadMimeMessage(string uniqueId) {
			return GetMimeMessageSync(uniqueId);
		}

		/// <summary>
		/// Loads the whole message into memory. The tolerance options from the settings are set
		/// before Load so that the parser applies them.
		/// </summary>
		private MimeMessage GetMimeMessageSync(int messageInboxIndex) {
			System.IO.MemoryStream stream = new System.IO.MemoryStream(GetMessageInternal(messageInboxIndex, ComponentPro.Net.Mail.ImapEnvelopeParts.AllParts, -1L, -1));
			MimeMessage message = new MimeMessage();
			if (_settings.IgnoreUnparsableHeaders) {
				message.Options |= MimeOptions.IgnoreUnparsableHeaders;
			}
			if (_settings.IgnoreUnparsableSignatures) {
				message.Options |= MimeOptions.IgnoreUnparsableSignatures;
			}
			message.Load(stream);
			return message;
		}

		/// <summary>
		/// Same as the index overload, but finds the message by unique ID.
		/// </summary>
		private MimeMessage GetMimeMessageSync(string uniqueId) {
			System.IO.MemoryStream stream = new System.IO.MemoryStream(GetMessageInternal(uniqueId, ComponentPro.Net.Mail.ImapEnvelopeParts.AllParts, -1L, -1));
			MimeMessage message = new MimeMessage();
			if (_settings.IgnoreUnparsableHeaders) {
				message.Options |= MimeOptions.IgnoreUnparsableHeaders;
			}
			if (_settings.IgnoreUnparsableSignatures) {
				message.Options |= MimeOptions.IgnoreUnparsableSignatures;
			}
			message.Load(stream);
			return message;
		}

		/// <summary>
		/// Builds a command tag of "R" followed by at least five uppercase hex digits and advances
		/// the counter. Initialize sets the counter to 1, so the first tag is "R00001"; past
		/// 0xFFFFF the tag grows to six digits, e.g. "R100000".
		/// </summary>
		private string GetNextCommandId() {
			return string.Format("{0}{1:X5}", "R", _currentTag++);
		}

		/// <summary>
		/// Returns null with id 0 for any line other than FETCH, so callers can skip it. A FETCH
		/// line must parse into exactly two nodes, the message number and the item list, e.g. "12
		/// (UID 345 FLAGS (\Seen))" yields id 12 and the list node. Any other shape, a number below
		/// 1, or a second element that is not a list throws a ParsingError.
		/// </summary>
		private static ComponentPro.Net.Mail.ImapNode GetNode(ComponentPro.Net.Mail.ImapResponseLine line, ComponentPro.Net.Mail.ImapResponse reply, System.Text.Encoding encoding, out int id) {
			if (line.Code != "FETCH") {
				id = 0;
				return null;
			}
			ComponentPro.Net.Mail.ImapNode node = ComponentPro.Net.Mail.ImapNode.Parse(line.Parameters, reply, encoding);
			if (node.Count != 2) {
				throw new ComponentPro.Net.Mail.ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			id = ComponentPro.Net.Mail.ImapTools.ToInt32(node.GetStringNode(0), -1);
			if (id < 1) {
				throw new ComponentPro.Net.Mail.ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			node = node.GetNode(1) as ComponentPro.Net.Mail.ImapNode;
			if (node == null) {
				throw new ComponentPro.Net.Mail.ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			return node;
		}

		/// <summary>
		/// Requires a connection and returns the array held in _authTypesCopy, read under _sync.
		/// </summary>
		public ComponentPro.Net.Mail.ImapAuthenticationMethod[] GetSupportedAuthenticationMethods() {
			ComponentPro.Net.Mail.ImapAuthenticationMethod[] methods;
			lock (_sync) {
				CheckConnected();
				methods = _authTypesCopy;
			}
			return methods;
		}

		/// <summary>
		/// Resets all connection and session state under _sync: no socket, no async operation, not
		/// busy, not connected or authenticated, no advertised methods or extensions, no selected
		/// folder, a new notification queue, and the tag counter back to 1.
		/// </summary>
		private void Initialize() {
			lock (_sync) {
				_socket = null;
				_async = null;
				_asyncOperation = null;
				_locked = false;
				_aborting = false;
				_abortingIdle = false;
				_connected = false;
				_authenticated = false;
				_extensions = null;
				_authTypes = new ComponentPro.Net.Mail.ImapAuthenticationMethod[0];
				_authTypesCopy = _authTypes;
				_supportedExtensions = 0;
				_loginDisabled = false;
				_selectedFolder = null;
				_notifications = new System.Collections.Queue();
				_currentTag = 1;
				_command = null;
				_tag = null;
				_serverName = null;
				_serverPort = 0;
				_userName = null;
				_welcome = null;
				_SeldaniaInitializeProcessResponseProcessResponseConnectSync = ComponentPro.Net.Mail.ImapResponseMsgType.const_0;
				_secured = false;
			}
		}

		/// <summary>
		/// Error factory passed to FileUtil.CreateFile, so file-creation failures are raised as an
		/// ImapException with OperationFailed status.
		/// </summary>
		private ComponentPro.Net.Mail.ImapException InstantiateFilePathAccessDeniedException(string message, System.Exception innerException) {
			return new ComponentPro.Net.Mail.ImapException(message, innerException, ComponentPro.Net.Mail.MailClientExceptionStatus.OperationFailed);
		}

		/// <summary>
		/// Sends LIST with an empty reference and the folder name converted to modified UTF-7, the
		/// IMAP mailbox-name encoding. It parses only the first LIST line and returns null when
		/// there is none. throwOnError is passed on to Execute.
		/// </summary>
		private ComponentPro.Net.Mail.Folder ListFolderInternal(string folder, bool throwOnError) {
			string command = "LIST";
			ComponentPro.Net.Mail.ImapResponse response = Execute(throwOnError, command, new object[] { "", ComponentPro.Net.Mail.ImapTools.ConvertToModUTF7(folder) });
			ComponentPro.Net.Mail.ImapResponseLine line = response.FindFirstLine(command, null);
			if (line != null && line.Parameters != null) {
				ComponentPro.Net.Mail.ImapNode node = ComponentPro.Net.Mail.ImapNode.Parse(line.Parameters, response, _encoding);
				return ComponentPro.Net.Mail.Folder.ParseFolder(node, command, _settings);
			}
			return null;
		}

		/// <summary>
		/// Has two modes. While an async operation is active, only the thread recorded in
		/// AsyncThreadId may continue, and _locked is not touched. Otherwise the call fails if
		/// _locked is already set or the object is disposed, and then sets _locked. A second
		/// synchronous Lock before Unlock therefore throws with NotFinished status.
		/// </summary>
		private void Lock() {
			lock (_sync) {
				if (_async != null) {
					if (_async.AsyncThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId) {
						Log(ComponentPro.Diagnostics.TraceEventType.Error, 0, "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
						throw new ComponentPro.Net.Mail.ImapException("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.", ComponentPro.Net.Mail.MailClientExceptionStatus.NotFinished);
					}
				} else {
					if (_locked) {
						Log(ComponentPro.Diagnostics.TraceEventType.Error, 0, "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
						throw new ComponentPro.Net.Mail.ImapException("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.", ComponentPro.Net.Mail.MailClientExceptionStatus.NotFinished);
					}
					if (_state == ComponentPro.Net.Mail.ImapState.Disposed) {
						throw new System.ObjectDisposedException("Imap", "Imap object was disposed.");
					}
					_locked = true;
				}
			}
		}

		/// <summary>
		/// Runs the chosen authentication exchange. Ntlm and GssApi share the SSPI path, External
		/// sends only the user name, and OAuth20 sends the password argument as the token. After
		/// the exchange it records the user, refreshes capabilities, marks the session
		/// authenticated and may switch on compression.
		/// </summary>
		private void LoginInternal(string userName, string password, ComponentPro.Net.Mail.ImapAuthenticationMethod method, GssApiProvider provider) {
			ComponentPro.Net.Mail.ImapResponse response;
			switch (method) {
				case ImapAuthenticationMethod.Plain:
					response = AuthenticatePlain(userName, password);
					break;
				case ImapAuthenticationMethod.DigestMD5:
					response = AuthenticateMD5Digest(userName, password);
					break;
				case ImapAuthenticationMethod.CramMD5:
					response = AuthenticateMD5Cram(userName, password);
					break;
				case ImapAuthenticationMethod.Login:
					response = AuthenticateLogin(userName, password);
					break;
				case ImapAuthenticationMethod.ClearText:
					response = AuthenticateClearText(userName, password);
					break;
				case ImapAuthenticationMethod.Ntlm:
				case ImapAuthenticationMethod.GssApi:
					response = AuthenticateSspi(method, userName, password, provider);
					break;
				case ImapAuthenticationMethod.External:
					response = AuthenticateExternal(userName);
					break;
				case ImapAuthenticationMethod.OAuth20:
					response = AuthenticateOAuth(password);
					break;
				default:
					throw new System.ArgumentException("Unknown authentication method.", "method");
			}
			_userName = userName;
			// After login the server may send capabilities either as an untagged CAPABILITY line
			// or as a CAPABILITY code on the OK line, so both places are checked before passing
			// them to Capability.
			ComponentPro.Net.Mail.ImapResponseLine capabilities = response.FindFirstLine("CAPABILITY", null);
			if (capabilities == null) {
				capabilities = response.FindFirstLine("OK", "CAPABILITY");
			}
			if (capabilities != null) {
				Capability(capabilities.Parameters);
			}
			_authenticated = true;
			// COMPRESS is sent only when the extension is both supported by the server and enabled
			// on this client.
			if ((_supportedExtensions & _enabledExtensions & ImapFeatures.Compress) != 0) {
				string command = "COMPRESS";
				string tag = WriteCommand(null, command, new object[] { "DEFLATE" });
				ComponentPro.Net.Mail.ImapResponse compressResponse = ReadImapResponse(command, ImapResponseKind.Command, tag, false);
				ProcessResponse(command, compressResponse, false);
				// Compression starts only after an OK reply, so the traffic from the next command
				// onward is deflated.
				if (compressResponse.Code == ImapResponseCode.OK) {
					Log(ComponentPro.Diagnostics.TraceEventType.Information, 0, "Starting DEFLATE compression.");
					_socket.StartCompression();
				}
			}
		}

		/// <summary>
		/// Login without credentials. An explicit method other than Ntlm, External or GssApi is
		/// rejected, because it needs a user name and password, or a token for OAuth20. Auto picks
		/// GssApi, then Ntlm, then External, by whichever the server advertises first in that
		/// order.
		/// </summary>
		private void LoginSync(ComponentPro.Net.Mail.ImapAuthenticationMethod method) {
			if (method != ImapAuthenticationMethod.Auto) {
				switch (method) {
					case ImapAuthenticationMethod.Ntlm:
					case ImapAuthenticationMethod.External:
					case ImapAuthenticationMethod.GssApi:
						break;
					case ImapAuthenticationMethod.OAuth20:
						throw new ImapException(string.Format("You have to specify token for '{0}' authentication method.", method), MailClientExceptionStatus.OperationFailed);
					default:
						throw new ImapException(string.Format("You have to specify username and password for '{0}' authentication method.", method), MailClientExceptionStatus.OperationFailed);
				}
			} else if (System.Array.IndexOf(_authTypes, ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi, 0, _authTypes.Length) >= 0) {
				method = ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi;
			} else if (System.Array.IndexOf(_authTypes, ComponentPro.Net.Mail.ImapAuthenticationMethod.Ntlm, 0, _authTypes.Length) >= 0) {
				method = ComponentPro.Net.Mail.ImapAuthenticationMethod.Ntlm;
			} else if (System.Array.IndexOf(_authTypes, ComponentPro.Net.Mail.ImapAuthenticationMethod.External, 0, _authTypes.Length) >= 0) {
				method = ComponentPro.Net.Mail.ImapAuthenticationMethod.External;
			} else {
				throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", MailClientExceptionStatus.OperationFailed);
			}
			Lock();
			try {
				CheckConnected();
				if (_authenticated) {
					throw new System.InvalidOperationException("Already authenticated.");
				}
				// This check matters for an explicitly chosen method; one picked by Auto is
				// already in the server's list.
				if (System.Array.IndexOf(_authTypes, method, 0, _authTypes.Length) < 0) {
					throw new ImapException(string.Format("Authentication method '{0}' is not supported. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailed);
				}
				LoginInternal(null, null, method, null);
			} catch (System.Exception ex) {
				ProcessException(ex);
				throw;
			} finally {
				Unlock();
			}
		}

		/// <summary>
		/// GssApi login through the given provider; fails if the server does not advertise GssApi.
		/// </summary>
		private void LoginSync(GssApiProvider provider) {
			Lock();
			try {
				CheckConnected();
				if (_authenticated) {
					throw new System.InvalidOperationException("Already authenticated.");
				}
				if (System.Array.IndexOf(_authTypes, ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi, 0, _authTypes.Length) < 0) {
					throw new ImapException(string.Format("Authentication method '{0}' is not supported. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi), MailClientExceptionStatus.OperationFailed);
				}
				LoginInternal(null, null, ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi, provider);
			} catch (System.Exception ex) {
				ProcessException(ex);
				throw;
			} finally {
				Unlock();
			}
		}

		/// <summary>
		/// User name and password login. For Auto, candidates are tried in a fixed order, and the
		/// first one the server advertises is used.
		/// </summary>
		private void LoginSync(string userName, string password, ComponentPro.Net.Mail.ImapAuthenticationMethod method) {
			Lock();
			try {
				CheckConnected();
				if (_authenticated) {
					throw new System.InvalidOperationException("Already authenticated.");
				}
				if (method == ImapAuthenticationMethod.Auto) {
					bool secured = IsConnectionSecured;
					bool fipsOnly = ComponentPro.Security.Cryptography.SecuritySettings.FipsAlgorithmsOnly;
					System.Collections.Generic.List<ImapAuthenticationMethod> candidates = new System.Collections.Generic.List<ComponentPro.Net.Mail.ImapAuthenticationMethod>();
					// On an unsecured connection, and when FIPS-only mode is off, CramMD5 and
					// DigestMD5 come first. On a secured connection they come after Plain, Login
					// and ClearText. For example, on a secured connection whose server offers
					// CRAM-MD5 and PLAIN, Plain is chosen.
					if (!secured && !fipsOnly) {
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.CramMD5);
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.DigestMD5);
					}
					if (_SeldaniaInitializeProcessResponseProcessResponseConnectSync != ImapResponseMsgType.const_3) {
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.Plain);
					}
					candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.Login);
					candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.ClearText);
					if (secured && !fipsOnly) {
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.CramMD5);
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.DigestMD5);
					}
					// The SSPI methods are tried last, and only for user names that
					// IsUsernameSuitableForSspi accepts.
					if (ComponentPro.Common.IsUsernameSuitableForSspi(userName)) {
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.GssApi);
						candidates.Add(ComponentPro.Net.Mail.ImapAuthenticationMethod.Ntlm);
					}
					foreach (ImapAuthenticationMethod candidate in candidates) {
						if (System.Array.IndexOf(_authTypes, candidate, 0, _authTypes.Length) >= 0) {
							LoginInternal(userName, password, candidate, null);
							// Returning from inside the try still runs the finally block, so
							// Unlock is called.
							return;
						}
					}
					throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", MailClientExceptionStatus.OperationFailed);
				}
				if (System.Array.IndexOf(_authTypes, method, 0, _authTypes.Length) < 0) {
					throw new ImapException(string.Format("Authentication method '{0}' is not supported. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailed);
				}
				LoginInternal(userName, password, method, null);
			} catch (System.Exception ex) {
				ProcessException(ex);
				throw;
			} finally {
				Unlock();
			}
		}

		/// <summary>
		/// For each FETCH line, registers the message id with no item, then stores each recognised
		/// item whose flag is set in fields. UID values are combined with validity into a unique
		/// ID, and a UID of 0 is a parsing error.
		/// </summary>
		private static void PopulateCollection(ComponentPro.Net.Mail.ImapMessageCollection list, ComponentPro.Net.Mail.ImapResponse reply, ComponentPro.Net.Mail.ImapEnvelopeParts fields, uint validity, System.Text.Encoding encoding, long partialOffset) {
			foreach (ComponentPro.Net.Mail.ImapResponseLine line in reply.GetLinesInternal()) {
				int id;
				ComponentPro.Net.Mail.ImapNode node = GetNode(line, reply, encoding, out id);
				if (node == null) {
					continue;
				}
				list.SetParameter(id, null, null, fields);
				for (int i = 0; i < node.Count - 1; i += 2) {
					string name = node.GetStringNode(i);
					if (name == null) {
						continue;
					}
					name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					// For partial fetches, a body item ending in the requested offset is renamed
					// to BODY[] so it is stored as the full body, e.g. "BODY[]<100>" with
					// partialOffset 100.
					if (partialOffset >= 0L) {
						if (name.StartsWith("BODY[") || name.StartsWith("BODY.PEEK[]<") || name.StartsWith("RFC822")) {
							if (name.EndsWith("<" + partialOffset + ">")) {
								name = "BODY[]";
							}
						}
					}
					object value = node.GetNode(i + 1);
					// A continue inside this switch moves on to the next name/value pair, so
					// unwanted and unknown items are never stored.
					switch (name) {
						case "UID":
							uint uid = ComponentPro.Net.Mail.ImapTools.ToUInt32(ComponentPro.Net.Mail.ImapNode.ToString(value, EncodingTools.ASCII), 0);
							if (uid == 0u) {
								throw new ComponentPro.Net.Mail.ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
							}
							value = ImapMessageIdCollection.BuildUniqueId(validity, uid);
							break;
						case "RFC822.SIZE":
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.Size) != ImapEnvelopeParts.Size) {
								continue;
							}
							break;
						case "FLAGS":
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.Flags) != ImapEnvelopeParts.Flags) {
								continue;
							}
							break;
						case "INTERNALDATE":
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.ReceivedDate) != ImapEnvelopeParts.ReceivedDate) {
								continue;
							}
							break;
						case "BODY[HEADER]":
						case "BODY.PEEK[HEADER]":
						case "RFC822.HEADER":
							// Header items are also kept when fields is exactly ReplyTo, even
							// without the FullHeaders flag.
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.FullHeaders) != ImapEnvelopeParts.FullHeaders && fields != ImapEnvelopeParts.ReplyTo) {
								continue;
							}
							break;
						case "ENVELOPE":
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.Envelope) != ImapEnvelopeParts.Envelope) {
								continue;
							}
							break;
						case "BODY":
							// The BODY structure item is kept for either the Body flag or the
							// MessageStructure flag.
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.Body) != ImapEnvelopeParts.Body && (fields & ComponentPro.Net.Mail.ImapEnvelopeParts.MessageStructure) != ImapEnvelopeParts.MessageStructure) {
								continue;
							}
							break;
						case "BODY[]":
						case "BODY.PEEK[]":
						case "RFC822":
							if ((fields & ComponentPro.Net.Mail.ImapEnvelopeParts.AllParts) != ImapEnvelopeParts.AllParts) {
								continue;
							}
							break;
						default:
							continue;
					}
					list.SetParameter(id, name, value, fields);
				}
			}
		}

		/// <summary>
		/// For each item named BODY[section] for this part, builds a stream from its value and
		/// stores it under "BODY." plus the upper-cased subtype, e.g. "BODY.HTML". A null stream is
		/// not stored, and a later match replaces an earlier one.
		/// </summary>
		private static void PopulateViews(ComponentPro.Net.Mail.ImapMessage info, ComponentPro.Net.Mail.ImapMessagePart part, ComponentPro.Net.Mail.ImapResponse reply, System.Text.Encoding encoding) {
			string key = "BODY[" + part.Section + "]";
			foreach (ComponentPro.Net.Mail.ImapResponseLine line in reply.GetLinesInternal()) {
				int id;
				ComponentPro.Net.Mail.ImapNode node = GetNode(line, reply, encoding, out id);
				if (node != null) {
					for (int i = 0; i < node.Count - 1; i += 2) {
						string name = node.GetStringNode(i);
						if (name != null && string.Compare(name, key, System.StringComparison.OrdinalIgnoreCase) == 0) {
							object value = node.GetNode(i + 1);
							System.IO.Stream view = part.BuildMessage(value);
							if (view != null) {
								info["BODY." + part.Subtype.ToUpper(System.Globalization.CultureInfo.InvariantCulture)] = view;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Logs the full exception text when Error-level tracing is on. If the object was disposed
		/// during the operation and the error is not ObjectDisposedException, it throws a wrapping
		/// ImapException, which replaces the caller's rethrow.
		/// </summary>
		private void ProcessException(System.Exception x) {
			if (ComponentPro.Diagnostics.XTrace.ShouldLog(TraceListenerManager, ComponentPro.Diagnostics.TraceEventType.Error)) {
				Log(ComponentPro.Diagnostics.TraceEventType.Error, 0, x.ToString());
			}
			if (_state == ComponentPro.Net.Mail.ImapState.Disposed && !(x is System.ObjectDisposedException)) {
				throw new ImapException("Imap object was disposed while an operation was in progress.", x, MailClientExceptionStatus.OperationFailed);
			}
		}

		/// <summary>
		/// Passes true as the third argument; the COMPRESS step in LoginInternal calls the
		/// three-argument form with false.
		/// </summary>
		private void ProcessResponse(string command, ComponentPro.Net.Mail.ImapResponse response) {
			ProcessResponse(command, response, true);
		}
	}
}
