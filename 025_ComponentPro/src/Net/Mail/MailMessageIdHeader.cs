/*
 * Stores an already-encoded message-id header value and writes it out through MailEncoding with a
 * line length of 256. Only the public constructor checks for printable or folded ASCII; Clone and
 * CreateMessageIdHeader pass validate as false.
 */
using System;
using System.IO;

using ComponentPro;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	internal class MailMessageIdHeader : IHeader
	{
		private readonly string _encodedHeaderText;

		public MailMessageIdHeader(string encodedGeneratedId)
			: this(encodedGeneratedId, true)
		{
		}

		private MailMessageIdHeader(string encodedGeneratedId, bool validate)
		{
			if (encodedGeneratedId == null)
			{
				throw new ArgumentNullException("value");
			}
			if (validate)
			{
				StringChecker.ThrowIfNotPrintableOrFoldedAscii(encodedGeneratedId, "value", true);
			}

			_encodedHeaderText = encodedGeneratedId;
		}

		public IHeader Clone()
		{
			// The stored text was validated or parsed when it was first stored, so the copy skips
			// the ASCII check.
			return new MailMessageIdHeader(_encodedHeaderText, false);
		}

		public override string ToString()
		{
			return _encodedHeaderText;
		}

		public void Encode(TextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			MailEncoding.SaveTextToTextWriter(writer, _encodedHeaderText, 256);
		}

		internal static IHeader CreateMessageIdHeader(MimeStringReader reader)
		{
			string text = MailEncoding.ExtractAndFoldRawMimeData(reader.FullString);
			return new MailMessageIdHeader(text, false);
		}
	}
}
