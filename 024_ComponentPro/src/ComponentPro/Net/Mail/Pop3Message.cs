/*
 * Describes one message in a POP3 mailbox: its inbox index, size and unique ID, plus envelope
 * fields that all read through a MessageParsedEnvelope. When no parsed envelope is supplied, an
 * empty one is created. This keeps the envelope accessors from dereferencing null, and
 * HeadersParsed stays false.
 */
using System;
using ComponentPro.Net.Mail.Headers;

namespace ComponentPro.Net.Mail {
	public sealed class Pop3Message {
		private int messageInboxIndex;
		private long sizeInBytes;
		private string uniqueId;
		private MessageParsedEnvelope parsedEnvelope;
		private bool headersParsed;
		private Exception headerParsingError;
		public int MessageInboxIndex => messageInboxIndex;
		public long Size => sizeInBytes;
		public string UniqueId => uniqueId;
		public MailDateTime Date => parsedEnvelope.Date;
		public MailAddressCollection From => parsedEnvelope.From;
		public MailAddress Sender => parsedEnvelope.Sender;
		public MailAddressCollection ReplyTo => parsedEnvelope.ReplyTo;
		public MailAddressCollection To => parsedEnvelope.To;
		public MailAddressCollection Bcc => parsedEnvelope.Bcc;
		public MailAddressCollection CC => parsedEnvelope.CC;
		public MessageIdentifier MessageIdentifier => parsedEnvelope.MessageIdentifier;
		public MessageIdentifierCollection InReplyTo => parsedEnvelope.InReplyTo;
		public string Subject => parsedEnvelope.Subject;
		public HeaderCollection Headers => parsedEnvelope.Headers;
		public bool HeadersParsed => headersParsed;
		public Exception HeadersParsingError => headerParsingError;
		/// <summary>
		/// Resets each field whose flag is absent from the mask and keeps each field whose flag is
		/// set. For example, passing only UniqueId keeps the ID but sets the inbox index and size
		/// to 0.
		/// </summary>
		internal void ClearEnvelope(Pop3EnvelopeParts partsToClear) {
			if ((partsToClear & Pop3EnvelopeParts.UniqueId) != Pop3EnvelopeParts.UniqueId) {
				uniqueId = null;
			}
			if ((partsToClear & Pop3EnvelopeParts.MessageInboxIndex) != Pop3EnvelopeParts.MessageInboxIndex) {
				messageInboxIndex = 0;
			}
			if ((partsToClear & Pop3EnvelopeParts.Size) != Pop3EnvelopeParts.Size) {
				sizeInBytes = 0;
			}
		}
		internal Pop3Message(int messageInboxIndex, string uniqueId, long size) {
			this.messageInboxIndex = messageInboxIndex;
			sizeInBytes = size;
			this.uniqueId = uniqueId;
			parsedEnvelope = new MessageParsedEnvelope();
		}
		/// <summary>
		/// A non-null envelope marks the headers as parsed. The parsing error is stored either way,
		/// so a message can carry both an envelope and an error.
		/// </summary>
		internal Pop3Message(int messageInboxIndex, string uniqueId, long size, MessageParsedEnvelope envelope, Exception headerParsingError) {
			this.messageInboxIndex = messageInboxIndex;
			sizeInBytes = size;
			this.uniqueId = uniqueId;
			if (envelope != null) {
				parsedEnvelope = envelope;
				headersParsed = true;
			} else {
				parsedEnvelope = new MessageParsedEnvelope();
			}
			this.headerParsingError = headerParsingError;
		}
	}
}
