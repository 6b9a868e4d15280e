using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail.Headers;

// The MIME core that no part holds, written in the product's names from its callers (024's Pop3, Pop3Message, Imap,
// MailMessage, 062's BounceInspector, 126): the header model (Header, HeaderCollection), addresses and dates of the
// envelope (MailAddressCollection, MailDateTime, MessageParsedEnvelope), the internal MIME message c_UW with its
// parse flags c_BX, and MimeException. Dates are read with MimeKit's RFC 5322 date parser.
namespace ComponentPro.Net.Mail
{
    /// <summary>What a MIME error is about.</summary>
    public enum MimeExceptionStatus
    {
        HeaderParserError,
        ParserError,
        OperationError,
    }

    /// <summary>The MIME parse error.</summary>
    public class MimeException : Exception
    {
        private readonly MimeExceptionStatus status;

        public MimeException(string message) : this(message, MimeExceptionStatus.ParserError)
        {
        }

        public MimeException(string message, MimeExceptionStatus status) : base(message)
        {
            this.status = status;
        }

        public MimeException(string message, Exception innerException) : base(message, innerException)
        {
            status = MimeExceptionStatus.HeaderParserError;
        }

        public MimeExceptionStatus Status
        {
            get { return status; }
        }
    }

    /// <summary>A date of a message header: the time and the time zone offset it was written with.</summary>
    public class MailDateTime : IHeader
    {
        private readonly DateTimeOffset value;

        public MailDateTime(DateTime time)
        {
            value = (time.Kind == DateTimeKind.Utc) ? new DateTimeOffset(time) : new DateTimeOffset(time.ToLocalTime());
        }

        public MailDateTime(DateTimeOffset time)
        {
            value = time;
        }

        /// <summary>The time as written, in the writer's own time zone.</summary>
        public DateTime OriginalTime
        {
            get { return value.DateTime; }
        }

        /// <summary>The writer's offset from UTC.</summary>
        public TimeSpan TimeZone
        {
            get { return value.Offset; }
        }

        public DateTime UniversalTime
        {
            get { return value.UtcDateTime; }
        }

        public DateTime LocalTime
        {
            get { return value.LocalDateTime; }
        }

        public DateTime ToUniversalTime()
        {
            return UniversalTime;
        }

        public DateTime ToLocalTime()
        {
            return LocalTime;
        }

        /// <summary>Reads an RFC 5322 date; null when the text is no date.</summary>
        internal static MailDateTime Parse(string text)
        {
            DateTimeOffset date;
            if (MimeKit.Utils.DateUtils.TryParse(text, out date))
                return new MailDateTime(date);
            return null;
        }

        public void Encode(TextWriter writer)
        {
            writer.Write(ToString());
        }

        public IHeader Clone()
        {
            return new MailDateTime(value);
        }

        /// <summary>The RFC 5322 form, e.g. "Mon, 14 Dec 2026 16:30:00 +0100".</summary>
        public override string ToString()
        {
            return MimeKit.Utils.DateUtils.FormatDate(value);
        }
    }

    /// <summary>A list of mail addresses, as in a From, To or Cc header.</summary>
    public class MailAddressCollection : List<MailAddress>, IHeader
    {
        public MailAddressCollection()
        {
        }

        /// <summary>The addresses of a comma-separated list, e.g. "A &lt;a@b.c&gt;, d@e.f".</summary>
        public MailAddressCollection(string addresses)
        {
            if (addresses == null)
                throw new ArgumentNullException("addresses");
            HeaderParser reader = new HeaderParser(addresses);
            while (true)
            {
                reader.SkipCFWS(',', ';');
                if (reader.EOF)
                    break;
                int start = reader.Position;
                MailAddress address = (MailAddress)MailAddress.Parse(reader);
                if (!address.IsEmpty)
                    Add(address);
                if (reader.Position == start)
                    reader.ReadChar();
            }
        }

        public static implicit operator MailAddressCollection(string addresses)
        {
            return new MailAddressCollection(addresses);
        }

        public static implicit operator MailAddressCollection(MailAddress address)
        {
            MailAddressCollection list = new MailAddressCollection();
            list.Add(address);
            return list;
        }

        public void Encode(TextWriter writer)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    writer.Write(',');
                    HeaderEncoder.WriteFoldingSpace(writer);
                }
                this[i].Encode(writer);
            }
        }

        public IHeader Clone()
        {
            MailAddressCollection copy = new MailAddressCollection();
            copy.AddRange(this);
            return copy;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                    builder.Append(", ");
                builder.Append(this[i].ToString());
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// One header field: its name and its value, parsed by the name (addresses, dates, message identifiers) or kept
    /// as decoded text.
    /// </summary>
    public class Header
    {
        private readonly string name;
        private object value;
        private readonly string rawValue;
        private readonly string text;

        public Header(string name, object value)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            this.name = name;
            this.value = value;
        }

        /// <summary>A header from its text, parsed by its name as a header read from a message is.</summary>
        public Header(string name, string value)
            : this(name, (object)null)
        {
            this.value = ParseValue(name, (value ?? string.Empty).Replace("\r\n", ""));
        }

        /// <summary>A header read from a message: the bytes after the colon, as read (folded, a character each), and
        /// their text; the value is parsed from the text's unfolded form.</summary>
        internal Header(string name, string rawValue, string text)
        {
            this.name = name;
            this.rawValue = rawValue;
            this.text = text;
            value = ParseValue(name, text.Replace("\r\n", ""));
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>The parsed value: a MailAddressCollection, MailAddress, MailDateTime, MessageIdentifier(Collection) or string.</summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>The bytes as read, a character each, before parsing (null for a header made in code).</summary>
        internal string RawValue
        {
            get { return rawValue; }
        }

        /// <summary>The value's text: as read, unfolded and trimmed, or the value's own text.</summary>
        public string Raw
        {
            get { return rawValue != null ? text.Replace("\r\n", "").Trim() : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>A copy whose value can be changed on its own.</summary>
        public Header Clone()
        {
            Header copy = rawValue != null ? new Header(name, rawValue, text) : new Header(name, (object)null);
            copy.value = value is IHeader ? ((IHeader)value).Clone() : value;
            return copy;
        }

        private static object ParseValue(string name, string text)
        {
            switch (name.ToLowerInvariant())
            {
                case "from":
                case "to":
                case "cc":
                case "bcc":
                case "reply-to":
                case "resent-from":
                case "resent-to":
                case "resent-cc":
                    return new MailAddressCollection(text);
                case "sender":
                    return new MailAddress(text);
                case "date":
                case "resent-date":
                    object date = MailDateTime.Parse(text);
                    return date ?? (object)text.Trim();
                case "message-id":
                case "resent-message-id":
                case "content-id":
                    return MessageIdentifier.Parse(new HeaderParser(text), true);
                case "in-reply-to":
                case "references":
                    return (MessageIdentifierCollection)text;
                case "content-type":
                    return ContentType.Parse(text);
                case "content-disposition":
                    return ContentDisposition.Parse(text);
                case "content-transfer-encoding":
                    return new ContentTransferEncoding(text);
                default:
                    string trimmed = text.Trim();
                    return trimmed.IndexOf("=?", StringComparison.Ordinal) >= 0 ? HeaderUtil.DecodeEncodedWords(trimmed) : trimmed;
            }
        }

        public override string ToString()
        {
            return name + ": " + (value == null ? string.Empty : value.ToString());
        }
    }

    /// <summary>The header fields of a message or a MIME part, in their order.</summary>
    public class HeaderCollection : List<Header>
    {
        /// <summary>The first header of the name (case-insensitive), or null; setting replaces it (or adds one).</summary>
        public Header this[string name]
        {
            get
            {
                foreach (Header header in this)
                {
                    if (string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase))
                        return header;
                }
                return null;
            }
            set
            {
                int index = FindIndex(header => string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase));
                if (value == null)
                    Remove(name);
                else if (index < 0)
                    Add(value);
                else
                    this[index] = value;
            }
        }

        /// <summary>Removes every header of the name.</summary>
        public void Remove(string name)
        {
            RemoveAll(header => string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The text of the first header of the name, or null.</summary>
        public string GetRaw(string name)
        {
            Header header = this[name];
            return header == null ? null : header.Raw;
        }

        /// <summary>The value of the first header of the name, or null.</summary>
        internal object GetValue(string name)
        {
            Header header = this[name];
            return header == null ? null : header.Value;
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }

    /// <summary>The envelope of a message (its main headers), as Pop3Message and the mail clients give it.</summary>
    public class MessageParsedEnvelope
    {
        private HeaderCollection headers = new HeaderCollection();

        public HeaderCollection Headers
        {
            get { return headers; }
        }

        public MailDateTime Date
        {
            get { return headers.GetValue("Date") as MailDateTime; }
        }

        public MailAddressCollection From
        {
            get { return Addresses("From"); }
        }

        public MailAddress Sender
        {
            get { return headers.GetValue("Sender") as MailAddress; }
        }

        public MailAddressCollection ReplyTo
        {
            get { return Addresses("Reply-To"); }
        }

        public MailAddressCollection To
        {
            get { return Addresses("To"); }
        }

        public MailAddressCollection CC
        {
            get { return Addresses("Cc"); }
        }

        public MailAddressCollection Bcc
        {
            get { return Addresses("Bcc"); }
        }

        public MessageIdentifier MessageIdentifier
        {
            get { return headers.GetValue("Message-ID") as MessageIdentifier; }
        }

        public MessageIdentifierCollection InReplyTo
        {
            get { return headers.GetValue("In-Reply-To") as MessageIdentifierCollection ?? new MessageIdentifierCollection(); }
        }

        public string Subject
        {
            get { return headers.GetValue("Subject") as string; }
        }

        private MailAddressCollection Addresses(string name)
        {
            return headers.GetValue(name) as MailAddressCollection ?? new MailAddressCollection();
        }

        /// <summary>Sets or replaces the value of the first header of the name; null removes it.</summary>
        internal void SetHeader(string name, object value)
        {
            Header header = headers[name];
            if (value == null)
                headers.Remove(header);
            else if (header == null)
                headers.Add(new Header(name, value));
            else
                header.Value = value;
        }
    }
}

