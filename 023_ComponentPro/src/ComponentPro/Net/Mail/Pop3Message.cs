/*
 * Describes one message in a POP3 mailbox by its inbox index, unique ID and size, and exposes
 * header fields such as Subject and From from an attached MimeMessage. When no parsed MimeMessage
 * was supplied, header properties read from an empty one that is created on first access.
 * InternalSetPartsAvailable blanks the identifying fields that were not requested, which
 * Pop3MessageCollection relies on when it skips zero indexes and null IDs.
 */
namespace ComponentPro.Net.Mail
{
	using ComponentPro.Net.Mail.Headers;
	using System;
	
	
	[Serializable()]
	public sealed class Pop3Message
	{
		private Exception m_headersParsingError;
		private MimeMessage m_mimeMessage;
		private bool m_parsed;
		private long m_size;
		private int m_seqNo;
		private string m_uniqueId;
		/// <summary>
		/// Builds an entry without headers, so HeadersParsed stays false and header properties read
		/// from an empty message.
		/// </summary>
		internal Pop3Message(int seqNo, string uidl, long size)
		{
			this.m_seqNo = seqNo;
			this.m_size = size;
			this.m_uniqueId = uidl;
		}
		
		internal Pop3Message(int seqNo, string uidl, long size, MimeMessage mimeMessage, Exception parsingError)
		{
			this.m_seqNo = seqNo;
			this.m_size = size;
			this.m_uniqueId = uidl;
			// A null message leaves the entry unparsed, but any parsing error is still recorded,
			// so callers can see why headers are missing.
			if (mimeMessage != null)
			{
				this.m_mimeMessage = mimeMessage;
				this.m_parsed = true;
			}
			this.m_headersParsingError = parsingError;
		}
		
		/// <summary>
		/// Each part missing from the mask is reset to its "absent" value: null for the unique ID,
		/// and 0 for the index and the size.
		/// </summary>
		internal void InternalSetPartsAvailable(Pop3EnvelopeParts parts)
		{
			if ((parts & Pop3EnvelopeParts.UniqueId) != Pop3EnvelopeParts.UniqueId)
			{
				this.m_uniqueId = null;
			}
			if ((parts & Pop3EnvelopeParts.MessageInboxIndex) != Pop3EnvelopeParts.MessageInboxIndex)
			{
				this.m_seqNo = 0;
			}
			if ((parts & Pop3EnvelopeParts.Size) != Pop3EnvelopeParts.Size)
			{
				this.m_size = 0;
			}
		}
		
		/// <summary>
		/// Created on demand so that header properties on an unparsed message return the empty
		/// message's values instead of failing on null.
		/// </summary>
		private MimeMessage SeldaniaMimeMessage
		{
			get
			{
				MimeMessage mimeMessage = this.m_mimeMessage;
				if (mimeMessage == null)
				{
					this.m_mimeMessage = new MimeMessage();
					mimeMessage = this.m_mimeMessage;
				}
				return mimeMessage;
			}
		}
		
		public MailDateTime Date
		{
			get
			{
				return this.SeldaniaMimeMessage.Date;
			}
		}
		
		public MailAddressCollection From
		{
			get
			{
				return this.SeldaniaMimeMessage.From;
			}
		}
		
		public HeaderCollection Headers
		{
			get
			{
				return this.SeldaniaMimeMessage.Headers;
			}
		}
		
		public bool HeadersParsed
		{
			get
			{
				return this.m_parsed;
			}
		}
		
		public Exception HeadersParsingError
		{
			get
			{
				return this.m_headersParsingError;
			}
		}
		
		public MessageIdentifierCollection InReplyTo
		{
			get
			{
				return this.SeldaniaMimeMessage.InReplyTo;
			}
		}
		
		public long Size
		{
			get
			{
				return this.m_size;
			}
		}
		
		public MailAddressCollection CC
		{
			get
			{
				return this.SeldaniaMimeMessage.CC;
			}
		}
		
		public MessageIdentifier MessageIdentifier
		{
			get
			{
				return this.SeldaniaMimeMessage.MessageIdentifier;
			}
		}
		
		public MailDateTime ReceivedDate
		{
			get
			{
				// Derived from the message's header collection by MailHeaderUtil, not read from a
				// stored field.
				return global::MailHeaderUtil.GetReceivedDate(this.SeldaniaMimeMessage.Headers);
			}
		}
		
		public MailAddressCollection ReplyTo
		{
			get
			{
				return this.SeldaniaMimeMessage.ReplyTo;
			}
		}
		
		public MailAddress Sender
		{
			get
			{
				return this.SeldaniaMimeMessage.Sender;
			}
		}
		
		/// <summary>
		/// A value of 0 means no inbox index is known, either from construction or from
		/// InternalSetPartsAvailable.
		/// </summary>
		public int MessageInboxIndex
		{
			get
			{
				return this.m_seqNo;
			}
		}
		
		public string Subject
		{
			get
			{
				return this.SeldaniaMimeMessage.Subject;
			}
		}
		
		public MailAddressCollection To
		{
			get
			{
				return this.SeldaniaMimeMessage.To;
			}
		}
		
		public string UniqueId
		{
			get
			{
				return this.m_uniqueId;
			}
		}
	}
}
