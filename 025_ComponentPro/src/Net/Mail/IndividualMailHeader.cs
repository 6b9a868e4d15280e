/*
 * Holds one header value that is already encoded and writes it back out folded at 76 characters.
 * Text passed to the public constructor is checked as printable or folded ASCII, while Clone and
 * parsing from a MimeStringReader skip that check.
 */
using System;
using System.IO;

using ComponentPro;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	internal class IndividualMailHeader : IHeader
	{
		private readonly string _encodedHeaderText;

		public IndividualMailHeader(string headerText)
			: this(headerText, true)
		{
		}

		private IndividualMailHeader(string headerText, bool validate)
		{
			if (headerText == null)
			{
				throw new ArgumentNullException("data");
			}
			if (validate)
			{
				StringChecker.ThrowIfNotPrintableOrFoldedAscii(headerText, "data", true);
			}
			_encodedHeaderText = headerText;
		}

		public IHeader Clone()
		{
			return new IndividualMailHeader(_encodedHeaderText, false);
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
			MailEncoding.SaveTextToTextWriter(writer, _encodedHeaderText, 76);
		}

		internal static IHeader CreateIndividualHeader(MimeStringReader reader)
		{
			// The reader's full raw string is extracted and folded, then stored without validation
			// because it came straight from parsed MIME data.
			string text = MailEncoding.ExtractAndFoldRawMimeData(reader.FullString);
			return new IndividualMailHeader(text, false);
		}

	}
}
