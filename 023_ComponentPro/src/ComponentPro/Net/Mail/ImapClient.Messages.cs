namespace ComponentPro.Net.Mail {
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Security;
/// <summary>Provides members for connecting to an IMAP4 server, searching, downloading, uploading 
///	e-mail messages. In addition to managing e-mail messages, it also allows you to manage IMAP 
///	mailbox easily.</summary>
public partial class ImapClient : Component {

/// <summary>Sends the specified command to the IMAP server. Server response is not read 
///	automatically. Use <c>ReadResponse</c> to read the server response.</summary>
/// <param name="command">A std-command (not including command name and tag) as defined in 
///	RFC3501.</param>
/// <param name="parameters">A string or <c>byte[]</c> array.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
public void SendCommand(string command, params object[] parameters) {
	if (command == null)
		throw new ArgumentNullException("command");
	if (command.Length == 0)
		throw new ArgumentException("Command has zero length.", "command");
	if (parameters == null)
		throw new ArgumentNullException("parameters");
	availableForCommand();
	try {
		notYetConnected();
		// "UID" alone is not a full command, so a leading string parameter is treated as the
		// sub-command and appended to the command text; for example, "UID" with "FETCH" first
		// sends "UID FETCH" followed by the remaining parameters.
		bool parameterList = string.Compare(command, "UID", true, CultureInfo.InvariantCulture) == 0;
		int paramsStart = 0;
		if (parameterList && parameters.Length > 0 && parameters[0] is string) {
			command += " " + parameters[0];
			paramsStart = 1;
		}
		// Holds only the parameters left after any UID sub-command was merged into the command, so
		// its length is parameters.Length minus paramsStart.
		object[] objects = new object[parameters.Length - paramsStart];
		for (int i = 0; i < objects.Length; i++) {
			object o = parameters[i + paramsStart];
			if (o == null)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					"Parameter at index '{0}' is null.", i + paramsStart), "parameters");
			// Byte arrays pass through unchanged, while strings are wrapped in a StringBuilder.
			// Any other type, including a null entry, is rejected before anything is written to
			// the server.
			if (o is byte[])
				objects[i] = o;
			else if (o is string)
				objects[i] = new StringBuilder(o.ToString());
			else
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					"Unsupported parameters type '{0}' at index '{1}'.", o.GetType().ToString(),
					i + paramsStart), "parameters");
		}
		// The value returned by the write and the upper-cased command are kept so that a later
		// ReadResponse can match the reply to this command. They stay set until ReadResponse
		// clears them.
		c_W0C = writeCommand(null, command, objects);
		c_YJC = command.ToUpper(CultureInfo.InvariantCulture);
	} catch (Exception exception) {
		// The exception is reported through raiseException and then rethrown unchanged, so callers
		// still see the original exception type.
		raiseException(exception);
		throw;
	} finally {
		// The busy state is released as soon as the command is written. The client can therefore
		// accept another call before the response has been read.
		releaseBusy();
	}
}

/// <summary>Reads server response. Use this method to read a full multi-line response if you send
///	commands using <c>SendCommand</c> method.</summary>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
public ImapResponse ReadResponse() {
	// Reads the response using the command text and value stored by the last SendCommand. If
	// SendCommand was not called first, both are null.
	availableForCommand();
	try {
		notYetConnected();
		ImapResponse response = receiveResponse(c_YJC, ResponseOptions.None, c_W0C, false);
		processResponse(c_YJC, response, false);
		return response;
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		// The stored command state is cleared whether the read succeeds or fails, so each
		// SendCommand pairs with at most one ReadResponse.
		c_YJC = null;
		c_W0C = null;
		releaseBusy();
	}
}

/// <summary>Returns a string that represents the object.</summary>
/// <returns>A string that represents the object.</returns>
public override string ToString() {
	return string.Format("{0}:{1}", c_RS, c_SOC);
}

/// <summary>Connects to an IMAP server using the default port (143) and waits until connection 
///	is established or an error occurs.</summary>
/// <param name="serverName">The IP address (for example 192.168.0.1) or DNS name (for example 
///	mail.domain.com) of the IMAP server.</param>
/// <returns>The connection greeting sent by the server.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurred while connecting to the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string Connect(string serverName) {
	return Connect(serverName, DefaultPort);
}

/// <summary>Connects to an IMAP server using any port and waits until connection is established 
///	or an error occurs.</summary>
/// <param name="serverName">The IP address (for example 192.168.0.1) or DNS name (for example 
///	mail.domain.com) of the IMAP server.</param>
/// <param name="serverPort">The port at which target server listens.</param>
/// <returns>The connection greeting sent by the server.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurred while connecting to the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string Connect(string serverName, int serverPort) {
	// No security context is passed, so the connection is made without a secured channel.
	return connect(serverName, serverPort, null, SecurityMode.None);
}

/// <summary>Connects to an IMAP server using the specified security mode and port and waits until 
///	connection is established or an error occurs.</summary>
/// <param name="serverName">The IP address (for example 192.168.0.1) or DNS name (for example 
///	mail.domain.com) of the IMAP server.</param>
/// <param name="serverPort">The port at which target server listens.</param>
/// <param name="securityMode">A <c>SecurityMode</c> value.</param>
/// <returns>The connection greeting sent by the server.</returns>
/// <exception cref="InvalidOperationException">If a previous operation is still in progresss, or 
///	this client is closed.</exception>
/// <exception cref="ImapException">If an error occurred while connecting to the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
/// <exception cref="ComponentProException">If the server certificate is invalid or an error occurs 
///	while establishing the security context.</exception>
public string Connect(string serverName, int serverPort, SecurityMode securityMode) {
	// Only this overload builds a security context. The certificate events are routed back through
	// this component, and the server name is used as the target host.
	SecurityContext securityContext = new SecurityContext();
	securityContext.certificateRequiredCaller = new CertificateRequiredEventCaller(this,
		new CertificateRequiredEventHandler(OnCertificateRequired));
	securityContext.certificateReceivedCaller = new CertificateReceivedEventCaller(this,
		new CertificateReceivedEventHandler(OnCertificateReceived));
	securityContext.targetHost = serverName;
	return connect(serverName, serverPort, securityContext, securityMode);
}

/// <summary>Disconnects from the server and waits until the connection is closed.</summary>
/// <returns>The response sent by the server. Returns an empty string if there is currently no 
///	connection.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
public string Disconnect() {
	availableForCommand();
	try {
		// Returns early when not connected, releasing the busy state here because this branch is
		// outside the inner finally.
		if (c_O1B == MailClientState.NotConnected) {
			releaseBusy();
			return "";
		}
		try {
			ImapResponse response;
			// LOGOUT is sent only in the Ready state. Any other connected state closes the socket
			// without a command and returns an empty string.
			if (c_O1B == MailClientState.Ready) {
				response = sendCommand("LOGOUT");
				setClosedState();
				c_F8E = null;
				return response.Description;
			}
		} catch (InvalidOperationException) {
		} catch (ImapException) {
		} finally {
			// The socket is closed on every path through the inner block, whether or not LOGOUT
			// succeeded.
			closeSocket();
		}
		return "";
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	}
}
#region DeleteMessage
/// <summary>Deletes the messages specified by the <c>messageSet</c> parameter.</summary>
/// <param name="messageSet">A message set.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while deleting the message. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void DeleteMessage(ImapMessageIdSet messageSet) {
	// Deleting only adds the Deleted flag. The messages stay in the folder until the server
	// expunges them.
	Flag(messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted);
}

/// <summary>Deletes the message specified by the sequence number.</summary>
/// <param name="sequenceNumber">The sequence number of the message to delete.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while deleting the message. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void DeleteMessage(int sequenceNumber) {
	Flag(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber), ImapFlagModifier.Add, ImapMessageFlags.Deleted);
}

/// <summary>Deletes the message specified by the unique ID (UID number).</summary>
/// <param name="uniqueId">The UID number of the message to delete.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while deleting the message. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void DeleteMessage(string uniqueId) {
	Flag(ImapMessageIdSet.CreateFromUniqueId(uniqueId), ImapFlagModifier.Add, ImapMessageFlags.Deleted);
}
#endregion

#region UndeleteMessage
/// <summary>Removes the 'Deleted' flag from all messages in the current folder.</summary>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while removing the flag. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void UndeleteMessage() {
	// Applies to every message in the currently selected folder.
	Flag(ImapMessageIdSet.ALL, ImapFlagModifier.Remove, ImapMessageFlags.Deleted);
}

/// <summary>Removes the 'Deleted' flag from the messages specified in the messageSet parameter.
///	</summary>
/// <param name="messageSet">A message set.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while removing the flag. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void UndeleteMessage(ImapMessageIdSet messageSet) {
	Flag(messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted);
}

/// <summary>Removes the 'Deleted' flag from the message specified by the sequence number.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while removing the flag. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void UndeleteMessage(int sequenceNumber) {
	Flag(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber), ImapFlagModifier.Remove,
		ImapMessageFlags.Deleted);
}

/// <summary>Removes the 'Deleted' flag from the message specified by the unique ID (UID number).
///	</summary>
/// <param name="uniqueId">The UID number of the message.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs while removing the flag. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void UndeleteMessage(string uniqueId) {
	Flag(ImapMessageIdSet.CreateFromUniqueId(uniqueId), ImapFlagModifier.Remove, ImapMessageFlags.Deleted);
}
#endregion
#region ListMessages
/// <summary>Lists the messages that match all of the specified search criteria in the specified 
///	message set.</summary>
/// <param name="messageSet">A message set. Use the <c>ALL</c> field to search all messages in the
///	current folder.</param>
/// <param name="fields">ImapMessage fields to include in response.</param>
/// <param name="parameters">Search criteria If the array contains <c>null</c> references or is 
///	empty, the methods return all messages in the current folder.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>messageSet</c> or <c>parameters</c> is 
///	<c>null</c>.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(ImapMessageIdSet messageSet, EnvelopeParts fields,
		params ImapCriterion[] parameters) {
	if (messageSet == null)
		throw new ArgumentNullException("messageSet");
	if (parameters == null)
		throw new ArgumentNullException("parameters");
	if (fields == EnvelopeParts.None)
		throw new ArgumentException("No fields specified.", "fields");
	// An empty set returns an empty collection without contacting the server or checking the busy
	// state.
	if (messageSet.Count == 0)
		return new ImapMessageCollection();
	AddressType addressType;
	// When UniqueId is among the requested fields, the search runs by UID; otherwise it runs by
	// sequence number.
	if ((fields & EnvelopeParts.UniqueId) == EnvelopeParts.UniqueId)
		addressType = AddressType.UniqueId;
	else
		addressType = AddressType.SequenceNumber;
	availableForCommand();
	try {
		selected();
		if (c_F8E == null)
			throw new InvalidOperationException("No folder is selected.");
		// The folder's UidValidity is sent along with every set and UID this method builds, so
		// results are tied to the currently selected folder.
		uint uidValidity = (uint) c_F8E.UidValidity;
		bool usAscii = true;
		// This stays true only when every criterion is null. An empty array also leaves it true,
		// and in both cases the search matches all messages in the set.
		bool parametersSet = true;
		for (int i = 0; i < parameters.Length; i++) {
			if (parameters[i] != null) {
				parametersSet = false;
				// Each criterion may set usAscii to false if it needs characters outside US-ASCII.
				// This decides whether a CHARSET prefix is sent.
				if (!parameters[i].getClientParameters(c_CRC, ref usAscii))
					throw new ArgumentException("The specified criteria contains characters that "
						+ "cannot be encoded using the current encoding.", "parameters");
			}
		}
		ArrayList list = new ArrayList();
		if (parametersSet)
			list.Add("ALL");
		// CHARSET and the upper-cased web name of the current encoding must come first in the
		// SEARCH arguments, ahead of the message set and the criteria.
		if (!usAscii) {
			list.Add("CHARSET");
			list.Add(c_CRC.WebName.ToUpper(CultureInfo.InvariantCulture));
		}
		// For the ALL set, no set argument is sent at all, so the search covers the whole folder.
		if (!messageSet.All) {
			if (messageSet.AddressType == AddressType.UniqueId)
				list.Add("UID");
			list.Add(messageSet.ToString(uidValidity));
		}
		// Checks the server greeting text, and the result is passed to each criterion so it can
		// shape its arguments for that server.
		bool exchange = c_I8E.IndexOf("The Microsoft Exchange") >= 0;
		for (int i = 0; i < parameters.Length; i++) {
			if (parameters[i] != null) {
				parameters[i].getServerParameters(list, exchange);
			}
		}
		ImapResponse response;
		if (addressType == AddressType.UniqueId)
			response = sendCommand("UID SEARCH", list.ToArray());
		else
			response = sendCommand("SEARCH", list.ToArray());
		ImapMessageCollection messages = new ImapMessageCollection();
		ArrayList idSets = new ArrayList();
		ImapMessageIdSet messageIdSet = new ImapMessageIdSet(addressType, uidValidity);
		foreach (ImapResponseLine line in response.GetLines()) {
			// Only untagged SEARCH lines carry numbers; all other response lines are skipped.
			if (line.Code != "SEARCH")
				continue;
			string[] numbers = line.Parameters.Split(' ');
			foreach (string number in numbers) {
				// Split on single spaces, so repeated or trailing spaces produce empty tokens,
				// which are skipped.
				if (number.Length == 0)
					continue;
				uint n = ImapUtil.Decode(ParameterCollection.CreateCoreString(number,
					System.Text.Encoding.ASCII), 0);
				// A decoded zero means the token was not a valid number, because message numbers
				// start at 1.
				if (n == 0)
					throw new ImapException("Unable to parse server response.",
						MailClientExceptionStatus.ParsingError);
				ImapMessage message;
				switch (fields) {
					case EnvelopeParts.SequenceNumber:
						// Sequence numbers are stored as int, so a value above Int32.MaxValue is
						// treated as a parse failure instead of being allowed to overflow the
						// cast.
						if (n > Int32.MaxValue)
							throw new ImapException("Unable to parse server response.",
								MailClientExceptionStatus.ParsingError);
						message = new ImapMessage((int) n, fields);
						messages.Add(message);
						break;
					case EnvelopeParts.UniqueId:
						// A UID-only result has no sequence number, so 0 is used and the UID is
						// stored as a property together with the UidValidity.
						message = new ImapMessage(0, fields);
						message.SetProperty("UID", ImapMessageIdSet.ToString(uidValidity, n), true);
						messages.Add(message);
						break;
					// Any other field combination needs a second fetch, so the numbers are
					// collected into sets of up to 65 IDs. A set is closed once its count goes
					// past 64.
					default:
						messageIdSet.Add(n);
						if (messageIdSet.Count > 64) {
							messageIdSet.Finalize();
							idSets.Add(messageIdSet);
							messageIdSet = new ImapMessageIdSet(addressType, uidValidity);
						}
						break;
				}
			}
		}
		// Closes the last partial set. Without this step, up to 64 trailing results would never be
		// fetched.
		if (messageIdSet.Count > 0) {
			messageIdSet.Finalize();
			idSets.Add(messageIdSet);
			messageIdSet = null;
		}
		// When only sequence numbers or only UIDs were requested, the SEARCH reply already holds
		// everything, so no fetch is made.
		switch (fields) {
			case EnvelopeParts.SequenceNumber:
			case EnvelopeParts.UniqueId:
				messages.Finalize(fields);
				return messages;
		}
		// Runs one fetch per collected set, keeping each request to a bounded number of IDs.
		foreach (ImapMessageIdSet messageIds in idSets) {
			getListResults(messages, messageIds, (int) fields, uidValidity, true, null, -1);
		}
		fillOtherProperties(messages, (int) fields);
		messages.Finalize(fields);
		return messages;
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Lists all envelopes of the messages in the current folder.</summary>
/// <param name="fields">ImapMessage fields to include in response.</param>
/// <param name="parameters">Search criteria. If the array contains <c>null</c> references or is 
///	empty, this method returns all messages in the current folder.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>parameters</c> is <c>null</c>.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(EnvelopeParts fields, params ImapCriterion[] parameters) {
	return this.ListMessages(ImapMessageIdSet.ALL, fields, parameters);
}

/// <summary>Lists all envelopes of the messages that match all of the specified search criteria 
///	in the current folder.</summary>
/// <param name="parameters">Search criteria. If the array contains <c>null</c> references or is 
///	empty, this method returns all messages in the current folder.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>parameters</c> is <c>null</c>.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(params ImapCriterion[] parameters) {
	return this.ListMessages(ImapMessageIdSet.ALL, EnvelopeParts.Envelope, parameters);
}

/// <summary>Lists the messages in the specified message set.</summary>
/// <param name="messageSet">A message set. Use the <c>ALL</c> field to list all messages in the
///	current folder.</param>
/// <param name="fields">ImapMessage fields to include in response.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(ImapMessageIdSet messageSet, EnvelopeParts fields) {
	ImapMessageCollection messages = _ListMessages(messageSet, (int) fields, true, 0, -1);
	messages.Finalize(fields);
	return messages;
}

/// <summary>Lists envelopes of the messages in the specified message set.</summary>
/// <param name="messageSet">A message set. Use the <c>ALL</c> field to list all messages in the
///	current folder.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(ImapMessageIdSet messageSet) {
	// 287 is a raw field mask that is passed through unchanged. The result is then finalized as
	// Envelope.
	ImapMessageCollection messages = _ListMessages(messageSet, 287, true, 0, -1);
	messages.Finalize(EnvelopeParts.Envelope);
	return messages;
}

/// <summary>Lists all items of envelopes of the messages in the current folder.</summary>
/// <param name="fields">ImapMessage fields to include in response.</param>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages(EnvelopeParts fields) {
	ImapMessageCollection messages = _ListMessages(ImapMessageIdSet.ALL, (int) fields, true, 0, -1);
	messages.Finalize(fields);
	return messages;
}

/// <summary>Lists envelopes of the messages in the current folder.</summary>
/// <returns>An <c>ImapMessageCollection</c> instance.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessageCollection ListMessages() {
	// Uses the same 287 mask as the set-based overload, but unlike the other overloads it returns
	// the collection without calling Finalize.
	return _ListMessages(ImapMessageIdSet.ALL, 287, true, 0, -1);
}
#endregion

#region DownloadMessage
/// <summary>Downloads the message between the specified range and copies it to the stream
///	specified by the output parameter.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <param name="remoteOffset">The index at which data is read in the remote file and copied to 
///	<c>output</c>.</param>
/// <param name="length">The length of data to read. Pass -1 to download all data.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>remoteOffset</c> is a negative number.
///	</exception>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(int sequenceNumber, Stream output, long remoteOffset, int length) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	if (remoteOffset < 0)
		throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
			"Argument is out of range of valid values.");
	// The whole requested range is buffered in memory before any of it is written to the output
	// stream.
	byte[] data = internalDownloadMessage(sequenceNumber, c_O8E, remoteOffset, length);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads the message between the specified range and copies it to the stream
///	specified by the output parameter.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <param name="remoteOffset">The index at which data is read in the remote file and copied to 
///	<c>output</c>.</param>
/// <param name="length">The length of data to read. Pass -1 to download all data.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>remoteOffset</c> is a negative number.
///	</exception>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(string uniqueId, Stream output, long remoteOffset, int length) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	if (remoteOffset < 0)
		throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
			"Argument is out of range of valid values.");
	byte[] data = internalDownloadMessage(uniqueId, c_O8E, remoteOffset, length);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads the message and copies it to the stream specified by the output
///	parameter.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(int sequenceNumber, Stream output) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	// Passing -1 for both the offset and the length downloads the whole message.
	byte[] data = internalDownloadMessage(sequenceNumber, c_O8E, -1, -1);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads the message and copies it to the stream specified by the output
///	parameter.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(string uniqueId, Stream output) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	byte[] data = internalDownloadMessage(uniqueId, c_O8E, -1, -1);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads the message between the specified range and copies it to the specified file.
///	</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="fileName">A file path.</param>
/// <param name="remoteOffset">The byte offset in the remote file.</param>
/// <param name="length">The number of bytes to read. Pass -1 to download all byte from the 
///	specified <c>remoteOffset</c>.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ArgumentOutOfRangeException">If <c>remoteOffset</c> is a negative number.
///	</exception>
/// <exception cref="ArgumentNullException">If <c>fileName</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>fileName</c> has a zero length.</exception>
/// <exception cref="FileNotFoundException">If file cannot be found.</exception>
/// <exception cref="IOException">If file is locked.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server, or if
///	you do not have sufficient permission to write to the file. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(int sequenceNumber, string fileName, long remoteOffset, int length) {
	if (fileName == null)
		throw new ArgumentNullException("fileName");
	if (fileName.Length == 0)
		throw new ArgumentException("Path cannot be empty.", "fileName");
	if (remoteOffset < 0)
		throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
			"Argument is out of range of valid values.");
	// The sequence number is checked before the file is created, so a bad number does not leave an
	// empty file behind.
	ImapMessageIdSet.CheckSequenceNumber(sequenceNumber);
	try {
		// File.Create truncates an existing file. If the download then fails, the file is left
		// empty or partly written.
		using (Stream output = File.Create(fileName)) {
			return DownloadMessage(sequenceNumber, output, remoteOffset, length);
		}
	} catch (UnauthorizedAccessException exception) {
		throw new ImapException("Local path is not a file path or you do not have permission to "
			+ "access it.", exception, MailClientExceptionStatus.OperationFailure);
	}
}

/// <summary>Downloads the message between the specified range and copies it to the specified file.
///	</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="fileName">A file path.</param>
/// <param name="remoteOffset">The byte offset in the remote file.</param>
/// <param name="length">The number of bytes to read. Pass -1 to download all byte from the 
///	specified <c>remoteOffset</c>.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ArgumentOutOfRangeException">If <c>remoteOffset</c> is a negative number.
///	</exception>
/// <exception cref="ArgumentNullException">If <c>fileName</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>fileName</c> has a zero length.</exception>
/// <exception cref="FileNotFoundException">If file cannot be found.</exception>
/// <exception cref="IOException">If file is locked.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server, or if
///	you do not have sufficient permission to write to the file. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(string uniqueId, string fileName, long remoteOffset, int length) {
	if (fileName == null)
		throw new ArgumentNullException("fileName");
	if (fileName.Length == 0)
		throw new ArgumentException("Path cannot be empty.", "fileName");
	if (remoteOffset < 0)
		throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
			"Argument is out of range of valid values.");
	ImapMessageIdSet.CheckUniqueId(uniqueId);
	try {
		using (Stream output = File.Create(fileName)) {
			return DownloadMessage(uniqueId, output, remoteOffset, length);
		}
	} catch (UnauthorizedAccessException exception) {
		throw new ImapException("Local path is not a file path or you do not have permission to "
			+ "access it.", exception, MailClientExceptionStatus.OperationFailure);
	}
}

/// <summary>Downloads the message and copies it to the specified file.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="fileName">A file path.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ArgumentNullException">If <c>fileName</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>fileName</c> has a zero length.</exception>
/// <exception cref="FileNotFoundException">If file cannot be found.</exception>
/// <exception cref="IOException">If file is locked.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server, or if
///	you do not have sufficient permission to write to the file. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(int sequenceNumber, string fileName) {
	if (fileName == null)
		throw new ArgumentNullException("fileName");
	if (fileName.Length == 0)
		throw new ArgumentException("Path cannot be empty.", "fileName");
	ImapMessageIdSet.CheckSequenceNumber(sequenceNumber);
	try {
		using (Stream output = File.Create(fileName)) {
			return DownloadMessage(sequenceNumber, output);
		}
	} catch (UnauthorizedAccessException exception) {
		throw new ImapException("Local path is not a file path or you do not have permission to "
			+ "access it.", exception, MailClientExceptionStatus.OperationFailure);
	}
}

/// <summary>Downloads the message and copies it to the specified file.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="fileName">A file path.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ArgumentNullException">If <c>fileName</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>fileName</c> has a zero length.</exception>
/// <exception cref="FileNotFoundException">If file cannot be found.</exception>
/// <exception cref="IOException">If file is locked.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server, or if
///	you do not have sufficient permission to write to the file. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessage(string uniqueId, string fileName) {
	if (fileName == null)
		throw new ArgumentNullException("fileName");
	if (fileName.Length == 0)
		throw new ArgumentException("Path cannot be empty.", "fileName");
	ImapMessageIdSet.CheckUniqueId(uniqueId);
	try {
		using (Stream output = File.Create(fileName)) {
			return DownloadMessage(uniqueId, output);
		}
	} catch (UnauthorizedAccessException exception) {
		throw new ImapException("Local path is not a file path or you do not have permission to "
			+ "access it.", exception, MailClientExceptionStatus.OperationFailure);
	}
}

/// <summary>Downloads the message the specified sequence number.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <returns>A <c>MailMessage</c> instance.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>sequenceNumber</c> is out of range.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public MailMessage DownloadMailMessage(int sequenceNumber) {
	MimeMessage message = internalDownloadMimeMessage(sequenceNumber);
	return new MailMessage(message);
}

/// <summary>Downloads the message the unique ID (UID).</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <returns>A <c>MailMessage</c> instance.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>uniqueId</c> is out of range.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public MailMessage DownloadMailMessage(string uniqueId) {
	MimeMessage message = internalDownloadMimeMessage(uniqueId);
	return new MailMessage(message);
}

/// <summary>Downloads the header of the specified message and copies it to the specified stream.
///	</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessageHeaders(int sequenceNumber, Stream output) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	// Uses the header-only selector instead of the full-message selector used by DownloadMessage.
	byte[] data = internalDownloadMessage(sequenceNumber, c_P8E, -1, -1);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads the header of the specified message and copies it to the specified stream.
///	</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="output">A stream to be read.</param>
/// <returns>The length of the downloaded data.</returns>
/// <exception cref="ArgumentNullException">If <c>output</c> is <c>null</c>.</exception>
/// <exception cref="IOException">If the stream cannot be used for writing.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public long DownloadMessageHeaders(string uniqueId, Stream output) {
	if (output == null)
		throw new ArgumentNullException("output");
	if (!output.CanWrite)
		throw new IOException("Stream is not writable.");
	byte[] data = internalDownloadMessage(uniqueId, c_P8E, -1, -1);
	output.Write(data, 0, data.Length);
	return data.Length;
}

/// <summary>Downloads all or a portion of the specified message part and copies it to a 
///	<c>byte[]</c> array.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="partId">The identifier of the message part that should be downloaded.</param>
/// <returns>A <c>byte[]</c> array.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public byte[] DownloadMessagePart(int sequenceNumber, string partId) {
	MemoryStream stream = new MemoryStream();
	// A failed part download returns null here, while the stream overloads throw instead.
	if (!internalDownloadMessagePart(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber),
			partId, false, stream))
		return null;
	return stream.ToArray();
}

/// <summary>Downloads all or a portion of the specified message part and copies it to a 
///	<c>byte[]</c> array.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="partId">The identifier of the message part that should be downloaded.</param>
/// <returns>A <c>byte[]</c> array.</returns>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public byte[] DownloadMessagePart(string uniqueId, string partId) {
	MemoryStream stream = new MemoryStream();
	if (!internalDownloadMessagePart(ImapMessageIdSet.CreateFromUniqueId(uniqueId), partId, false,
			stream))
		return null;
	return stream.ToArray();
}

/// <summary>Downloads all or a portion of the specified message part and copies it to the specified 
///	stream.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="partId">The identifier of the message part that should be downloaded.</param>
/// <param name="output">A stream to be read.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void DownloadMessagePart(int sequenceNumber, string partId, Stream output) {
	// Passing true here, instead of the false used by the byte-array overloads, selects a
	// different mode for the same part download. On failure this overload throws instead of
	// returning null.
	if (!internalDownloadMessagePart(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber),
		partId, true, output))
	throw new ImapException("Error while downloading message part.",
		MailClientExceptionStatus.OperationFailure);
}

/// <summary>Downloads all or a portion of the specified message part and copies it to the specified 
///	stream.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="partId">The identifier of the message part that should be downloaded.</param>
/// <param name="output">A stream to be read.</param>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void DownloadMessagePart(string uniqueId, string partId, Stream output) {
	if (!internalDownloadMessagePart(ImapMessageIdSet.CreateFromUniqueId(uniqueId), partId, true,
		output))
	throw new ImapException("Error while downloading message part.",
		MailClientExceptionStatus.OperationFailure);
}
#endregion

#region UploadMessage
/// <summary>Uploads the specified message to the specified mailbox and sets message flags and 
///	keywords of the new message with the specified ones.</summary>
/// <param name="mailboxName">The path of the target mailbox.</param>
/// <param name="input">A stream that contains message that will be uploaded.</param>
/// <param name="flags">Message flags that should be assigned to the uploaded message.</param>
/// <param name="internalDate">The date and time associated with the uploaded message.</param>
/// <param name="keywords">Message keywords that should be assigned to the uploaded message.
///	</param>
/// <returns>The unique ID (UID number) of the uploaded message.</returns>
/// <exception cref="ArgumentNullException">If <c>mailboxName</c> or <c>input</c> is <c>null</c>.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string UploadRawMessage(string mailboxName, Stream input, ImapMessageFlags flags,
		MailDateTime internalDate, params string[] keywords) {
	if (mailboxName == null)
		throw new ArgumentNullException("mailboxName");
	if (mailboxName.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "mailboxName");
	if (input == null)
		throw new ArgumentNullException("input");
	if (internalDate == null)
		throw new ArgumentNullException("internalDate");
	// Reading Length requires a seekable stream. Uploads are limited to Int32.MaxValue bytes.
	long streamLength = input.Length;
	if (streamLength > Int32.MaxValue)
		throw new InvalidOperationException("Stream is too long.");
	availableForCommand();
	try {
		selected();
		return internalUploadRawMessage(mailboxName, input, flags, internalDate, keywords);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Uploads the specified message to the specified mailbox and sets message flags and 
///	keywords of the new message with the specified ones.</summary>
/// <param name="mailboxName">The path of the target mailbox.</param>
/// <param name="path">The path of the file that contans message that will be uploaded.</param>
/// <param name="flags">Message flags that should be assigned to the uploaded message.</param>
/// <param name="keywords">Message keywords that should be assigned to the uploaded message.
///	</param>
/// <returns>The unique ID (UID number) of the uploaded message.</returns>
/// <exception cref="ArgumentNullException">If <c>mailboxName</c> or <c>path</c> is <c>null</c>.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string UploadMessage(string mailboxName, string path, ImapMessageFlags flags, params string[] keywords) {
	if (mailboxName == null)
		throw new ArgumentNullException("mailboxName");
	if (mailboxName.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "mailboxName");
	if (path == null)
		throw new ArgumentNullException("path");
	availableForCommand();
	try {
		selected();
		MimeMessage message = new MimeMessage();
		message.Source = MimeSource.File;
		message.FromPath(path);
		return internalUploadMessage(mailboxName, message, flags, keywords);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Uploads the specified message to the specified mailbox and sets message flags and 
///	keywords of the new message with the specified ones.</summary>
/// <param name="mailboxName">The path of the target mailbox.</param>
/// <param name="message">A <c>MailMessage</c> instance.</param>
/// <param name="flags">Message flags that should be assigned to the uploaded message.</param>
/// <param name="keywords">Message keywords that should be assigned to the uploaded message.
///	</param>
/// <returns>The unique ID (UID number) of the uploaded message.</returns>
/// <exception cref="ArgumentNullException">If <c>mailboxName</c> or <c>message</c> is <c>null</c>.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string UploadMessage(string mailboxName, MailMessage message, ImapMessageFlags flags, params string[] keywords) {
	if (mailboxName == null)
		throw new ArgumentNullException("mailboxName");
	if (mailboxName.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "mailboxName");
	if (message == null)
		throw new ArgumentNullException("message");
	availableForCommand();
	try {
		selected();
		return internalUploadMessage(mailboxName, message.toMimeMessage(), flags, keywords);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Uploads a new message to the specified mailbox and sets message flags
///	and keywords of the new message with the specified ones.</summary>
/// <param name="folder">The path of the target folder.</param>
/// <param name="from">The sender's name and e-mail address, formatted as described in RFC 2822.
///	</param>
/// <param name="to">The recipient's name and e-mail address, formatted as described in RFC 2822.
///	</param>
/// <param name="subject">The subject of the new message.</param>
/// <param name="body">The body of the new message.</param>
/// <param name="flags">Message flags that should be assigned to the uploaded message.</param>
/// <param name="keywords">Message keywords that should be assigned to the uploaded message.
///	</param>
/// <returns>The unique ID (UID number) of the uploaded message.</returns>
/// <exception cref="ArgumentNullException">If <c>folder</c> is <c>null</c>.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string UploadMessage(string folder, string from, string to, string subject, string body,
		ImapMessageFlags flags, params string[] keywords) {
	if (folder == null)
		throw new ArgumentNullException("folder");
	if (folder.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "folder");
	MimeMessage message = new MimeMessage();
	if (!string.IsNullOrEmpty(from))
		message.Headers.Add("From", from);
	if (!string.IsNullOrEmpty(to))
		message.Headers.Add("To", to);
	// The date comes from local time when the message is built, and a new Message-ID is generated
	// each time.
	message.Date = new MailDateTime(DateTime.Now);
	message.MessageId = new MessageIdentifier();
	if (!string.IsNullOrEmpty(subject))
		message.Subject = subject;
	// A null body is treated as empty so that SetBody always receives a string.
	if (body == null)
		body = "";
	message.SetBody(body);
	// The message is built before the busy check, so a busy client still goes through message
	// construction.
	availableForCommand();
	try {
		selected();
		return internalUploadMessage(folder, message, flags, keywords);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Uploads the specified message to the specified mailbox and sets message flags
///	and keywords of the new message with the specified ones.</summary>
/// <param name="mailboxName">The path of the target mailbox.</param>
/// <param name="input">A stream that contains message that will be uploaded.</param>
/// <param name="flags">Message flags that should be assigned to the uploaded message.</param>
/// <param name="keywords">Message keywords that should be assigned to the uploaded message.
///	</param>
/// <returns>The unique ID (UID number) of the uploaded message.</returns>
/// <exception cref="ArgumentNullException">If <c>mailboxName</c> or <c>input</c> is <c>null</c>.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public string UploadMessage(string mailboxName, Stream input, ImapMessageFlags flags, params string[] keywords) {
	if (mailboxName == null)
		throw new ArgumentNullException("mailboxName");
	if (mailboxName.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "mailboxName");
	if (input == null)
		throw new ArgumentNullException("input");
	availableForCommand();
	try {
		selected();
		MimeMessage message = new MimeMessage();
		message.Source = MimeSource.File;
		message.FromStream(input);
		return internalUploadMessage(mailboxName, message, flags, keywords);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

	/// <summary>
	/// Convenience overloads with no flags. A null keyword array is replaced with an empty one.
	/// </summary>
	public string UploadMessage(string mailboxName, MailMessage message, params string[] keywords)
	{
		return this.UploadMessage(mailboxName, message, ImapMessageFlags.None, keywords ?? new string[0]);
	}

	public string UploadMessage(string mailboxName, string from, string to, string subject, string body, params string[] keywords)
	{
		return this.UploadMessage(mailboxName, from, to, subject, body, ImapMessageFlags.None, keywords ?? new string[0]);
	}

	public string UploadMessage(string mailboxName, System.IO.Stream input, params string[] keywords)
	{
		return this.UploadMessage(mailboxName, input, ImapMessageFlags.None, keywords ?? new string[0]);
	}

	public string UploadMessage(string mailboxName, string path, params string[] keywords)
	{
		return this.UploadMessage(mailboxName, path, ImapMessageFlags.None, keywords ?? new string[0]);
	}
#endregion
#region CopyMessage
/// <summary>Copies the messages specified by the <c>messageSet</c> parameter to the folder 
///	specified by the <c>destinationFolder</c> parameter. This method returns a 
///	<c>ImapCopyMessageReference</c> instance only if the server supports UIDPLUS extension;
///	otherwise null is returned.</summary>
/// <param name="messageSet">A message set.</param>
/// <param name="destinationFolder">The folder where the messages will be copied.</param>
/// <returns>An <c>ImapCopyMessageReference</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>messageSet</c> or <c>destinationFolder</c> is 
///	<c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapCopyMessageReference CopyMessage(ImapMessageIdSet messageSet, string destinationFolder) {
	if (messageSet == null)
		throw new ArgumentNullException("messageSet");
	if (destinationFolder == null)
		throw new ArgumentNullException("destinationFolder");
	if (destinationFolder.Length == 0)
		throw new ArgumentException("String cannot have zero length.", "destinationFolder");
	// An empty set returns null without contacting the server, which is the same result as when
	// UIDPLUS is unsupported.
	if (messageSet.Count == 0)
		return null;
	availableForCommand();
	try {
		selected();
		if (c_F8E == null)
			throw new InvalidOperationException("No folder is selected.");
		uint uidValidity = (uint) c_F8E.UidValidity;
		StringBuilder set = messageSet.ToString(uidValidity);
		ImapResponse response;
		if (messageSet.AddressType == AddressType.UniqueId)
			response = sendCommand("UID COPY", set, ImapUtil.ToMailboxName(destinationFolder));
		else
			response = sendCommand("COPY", set, ImapUtil.ToMailboxName(destinationFolder));
		// A COPYUID reply is read only when UidPlus is set in both of the feature masks combined
		// here; otherwise the method returns null.
		if ((c_D8E & c_T7E & ImapFeatures.UidPlus) == 0)
			return null;
		ImapResponseLine line = response.FindLine("OK", "COPYUID");
		if (line == null || line.Parameters == null)
			throw new ImapException(string.Format(CultureInfo.InvariantCulture,
				"Missing expected '{0}' response.", "COPYUID"),
				MailClientExceptionStatus.InvalidResponse);
		ParameterCollection parameters = ParameterCollection.Parse(line.Parameters, response,
			c_CRC);
		// At least two values are required, but index 2 is read below as well.
		if (parameters.Count < 2)
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		uint uidValidityValue = ImapUtil.Decode(parameters.GetValue(0), 0);
		string sourceSet = parameters.GetValue(1);
		string destinationSet = parameters.GetValue(2);
		uint[] sourceNumbers = ImapUtil.DecodeNumberSet(sourceSet);
		uint[] destinationNumbers = ImapUtil.DecodeNumberSet(destinationSet);
		// Pairs the source UidValidity with the one the server reported for the destination
		// folder, so the UIDs can be matched later.
		return new ImapCopyMessageReference(uidValidity, uidValidityValue, sourceNumbers, destinationNumbers);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Copies the message specified by the <c>sequenceNumber</c> parameter to the folder 
///	specified by the <c>destinationFolder</c> parameter. This method returns a 
///	<c>ImapCopyMessageReference</c> instance only if the server supports UIDPLUS extension;
///	otherwise null is returned.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="destinationFolder">The folder where the message will be copied.</param>
/// <returns>An <c>ImapCopyMessageReference</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>destinationFolder</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapCopyMessageReference CopyMessage(int sequenceNumber, string destinationFolder) {
	return CopyMessage(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber), destinationFolder);
}

/// <summary>Copies the message specified by the <c>uniqueId</c> parameter to the folder specified 
///	by the <c>destinationFolder</c> parameter. This method returns a <c>ImapCopyMessageReference
///	</c> instance only if the server supports UIDPLUS extension; otherwise null is returned.
///	</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="destinationFolder">The folder where the message will be copied.</param>
/// <returns>An <c>ImapCopyMessageReference</c> instance.</returns>
/// <exception cref="ArgumentNullException">If <c>destinationFolder</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapCopyMessageReference CopyMessage(string uniqueId, string destinationFolder) {
	return CopyMessage(ImapMessageIdSet.CreateFromUniqueId(uniqueId), destinationFolder);
}
#endregion

#region MoveMessage
/// <summary>Moves the message specified by the <c>sequenceNumber</c> parameter to the folder 
///	specified by the <c>destinationFolder</c> parameter.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="destinationFolder">The folder where the message will be copied.</param>
/// <exception cref="ArgumentNullException">If <c>destinationFolder</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void MoveMessage(int sequenceNumber, string destinationFolder) {
	// A move is a copy followed by setting the Deleted flag. These are two separate commands, so
	// if the delete fails the copy remains, and the source stays in place until it is expunged.
	CopyMessage(sequenceNumber, destinationFolder);
	DeleteMessage(sequenceNumber);
}

/// <summary>Moves the message specified by the <c>uniqueId</c> parameter to the 
///	folder specified by the <c>destinationFolder</c> parameter.</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="destinationFolder">The folder where the messages will be copied.</param>
/// <exception cref="ArgumentNullException">If <c>destinationFolder</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void MoveMessage(string uniqueId, string destinationFolder) {
	CopyMessage(uniqueId, destinationFolder);
	DeleteMessage(uniqueId);
}

/// <summary>Moves the messages specified in the message set to the folder specified by the 
///	<c>destinationFolder</c> parameter.</summary>
/// <param name="messageSet">A message set.</param>
/// <param name="destinationFolder">The folder where the message will be copied.</param>
/// <exception cref="ArgumentNullException">If <c>destinationFolder</c> is <c>null</c>.</exception>
/// <exception cref="ArgumentException">If <c>destinationFolder</c> has a zero length.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void MoveMessage(ImapMessageIdSet messageSet, string destinationFolder) {
	CopyMessage(messageSet, destinationFolder);
	DeleteMessage(messageSet);
}
#endregion

#region DownloadImapMessage
/// <summary>Gets an <c>ImapMessage</c> instance, representing the message specified by the 
///	sequence number.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="fields">Specifies which <c>ImapMessage</c> field should be filled.</param>
/// <returns>An <c>ImapMessage</c> instance.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>sequenceNumber</c> is out of range.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessage DownloadImapMessage(int sequenceNumber, EnvelopeParts fields) {
	ImapMessageCollection messages = _ListMessages(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber),
		(int) fields, false, 0, -1);
	// The listing may hold other entries, so the requested number is looked up explicitly, and a
	// missing message raises an error.
	ImapMessage message = messages.Find(sequenceNumber);
	if (message == null)
		throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
	message.Finalize(fields);
	return message;
}

/// <summary>Gets an <c>ImapMessage</c> instance, representing the message specified by the 
///	unique ID (UID number).</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="fields">Specifies which <c>ImapMessage</c> field should be filled.</param>
/// <returns>An <c>ImapMessage</c> instance.</returns>
/// <exception cref="ArgumentOutOfRangeException">If <c>uniqueId</c> is out of range.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public ImapMessage DownloadImapMessage(string uniqueId, EnvelopeParts fields) {
	ImapMessageCollection messages = _ListMessages(ImapMessageIdSet.CreateFromUniqueId(uniqueId),
		(int) fields, false, 0, -1);
	ImapMessage message = messages.Find(uniqueId);
	if (message == null)
		throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
	message.Finalize(fields);
	return message;
}
#endregion

#region Flag
/// <summary>Flags the message specified in the <c>messageSet</c> parameter
///	with the specified flags.</summary>
/// <param name="messageSet">A message set.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <param name="keywords">The keywords to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="ArgumentNullException">If <c>messageSet</c> is <c>null</c> reference.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags,
		params string[] keywords) {
	if (messageSet == null)
		throw new ArgumentNullException("messageSet");
	// Recent is set only by the server, so it is rejected before any command is sent.
	if ((flags & ImapMessageFlags.Recent) != 0)
		throw new ArgumentException("The 'Recent' flag cannot be set by the " +
			"client, it is assigned and cleared automatically by the server.", "flags");
	ImapUtil.ValidateKeywords(keywords);
	// Keywords are validated before this check, so invalid keywords throw even when the set is
	// empty.
	if (messageSet.Count == 0)
		return;
	availableForCommand();
	try {
		selected();
		if (c_F8E == null)
			throw new InvalidOperationException("No folder is selected.");
		StringBuilder item = new StringBuilder("FLAGS");
		// Remove gives "-FLAGS" and Replace gives plain "FLAGS". Add and any unknown value give
		// "+FLAGS".
		switch (action) {
			case ImapFlagModifier.Remove:
				item.Insert(0, "-");
				break;
			case ImapFlagModifier.Replace:
				break;
			default:
				item.Insert(0, "+");
				break;
		}
		StringBuilder flagsList = ImapUtil.GetFlagsList(flags, keywords);
		uint uidValidity = (uint) c_F8E.UidValidity;
		StringBuilder messageSetText = messageSet.ToString(uidValidity);
		if (messageSet.AddressType == AddressType.UniqueId)
			sendCommand("UID STORE", messageSetText, item, flagsList);
		else
			sendCommand("STORE", messageSetText, item, flagsList);
	} catch (Exception exception) {
		raiseException(exception);
		throw;
	} finally {
		releaseBusy();
	}
}

/// <summary>Flags the message specified in the messageSet parameter with the specified flags.
///	</summary>
/// <param name="messageSet">A message set.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="ArgumentNullException">If <c>messageSet</c> is <c>null</c> reference.
///	</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(ImapMessageIdSet messageSet, ImapFlagModifier action, ImapMessageFlags flags) {
	// The null is cast to string[] so that it is passed as the keywords array itself and not
	// wrapped as a single null keyword.
	Flag(messageSet, action, flags, (string[]) null);
}

/// <summary>Flags the message specified by the sequence number with the specified flags.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags) {
	Flag(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber), action, flags,
		(string[]) null);
}

/// <summary>Flags the message specified by the unique ID (UID number) with the specified flags.
///	</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags) {
	Flag(ImapMessageIdSet.CreateFromUniqueId(uniqueId), action, flags,
		(string[]) null);
}

/// <summary>Flags the message specified by the sequence number with the specified flags.</summary>
/// <param name="sequenceNumber">The sequence number of the message.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <param name="keywords">The keywords to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(int sequenceNumber, ImapFlagModifier action, ImapMessageFlags flags,
		params string[] keywords) {
	Flag(ImapMessageIdSet.CreateFromSequenceNumber(sequenceNumber), action, flags, keywords);
}

/// <summary>Flags the message specified by the unique ID (UID number) with the specified flags.
///	</summary>
/// <param name="uniqueId">The unique ID (UID) of the message.</param>
/// <param name="action">One of the <c>ImapFlagModifier</c> values that indicates whether a flag 
///	should be added, removed or replaced.</param>
/// <param name="flags">The flags to assign to the message.</param>
/// <param name="keywords">The keywords to assign to the message.</param>
/// <exception cref="ArgumentException">If the flags include the 'Recent' message flag.</exception>
/// <exception cref="InvalidOperationException">If this client is busy or closed.</exception>
/// <exception cref="ImapException">If an error occurs during communication with the server. Use
///	<c>Exception.InnerException</c> property to get detailed information about the exception.
///	</exception>
public void Flag(string uniqueId, ImapFlagModifier action, ImapMessageFlags flags,
		params string[] keywords) {
	Flag(ImapMessageIdSet.CreateFromUniqueId(uniqueId), action, flags, keywords);
}
#endregion
#region ServerPort
/// <summary>Gets the port from which the client connects to the server.</summary>
[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public int ServerPort {
	get { return c_QOC; }
}
#endregion
}
}
