/*
 * Keeps an unstructured header value as plain text and writes it unencoded at a width of 108. Text
 * from callers is checked as printable or folded. Text from Clone or the parser skips that check
 * and has its line breaks normalized instead.
 */
using System;
using System.IO;

using ComponentPro;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	internal class UnstructuredHeader : IHeader
	{
		private readonly string _encodedHeaderText;

		public UnstructuredHeader(string textValue)
			: this(textValue, true)
		{
		}

		private UnstructuredHeader(string textValue, bool validate)
		{
			if (textValue == null)
			{
				throw new ArgumentNullException("value");
			}
			if (validate)
			{
				StringChecker.ThrowIfNotPrintableOrFolded(textValue, "value", true);
			}
			else
			{
				// Removes every CR, then turns each LF into CRLF, so "a\r\n b" and "a\n b" both
				// become "a\r\n b"; running this again on the result leaves it unchanged.
				textValue = textValue.Replace("\r", string.Empty).Replace("\n", "\r\n");
			}

			_encodedHeaderText = textValue;
		}

		public IHeader Clone()
		{
			return new UnstructuredHeader(_encodedHeaderText, false);
		}

		public string Value
		{
			get
			{
				return _encodedHeaderText;
			}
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
			MailEncoding.SaveUnencodedUnstructuredText(writer, _encodedHeaderText, true, false, 108);
		}

		internal static IHeader CreateUnstructuredHeader(MimeStringReader reader)
		{
			string t = reader.MimeHeaderFieldBody;
			t = StringChecker.FoldLines(t);
			return new UnstructuredHeader(t, false);
		}
	}
}
