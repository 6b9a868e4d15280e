using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail.Headers;

// The MIME message model that no part holds, written in the product's names from its callers (024's Smtp, Pop3,
// SmtpSendingMessageEventArgs; Pop3 called the message c_UW, its Options c_G7 with the flags c_BX, Load c_WNC):
// MimeMessage, MimeEntity, ContentType, TransferEncoding, MimeOptions. A loaded message keeps its body as read
// (its raw content, which cannot be re-encoded: IsLocked); a message built in code holds text parts that are
// encoded when saved.
namespace ComponentPro.Net.Mail
{
    /// <summary>The Content-Transfer-Encoding of a MIME entity.</summary>
    public enum TransferEncoding
    {
        Unknown,
        SevenBit,
        EightBit,
        Binary,
        QuotedPrintable,
        Base64,
    }

    /// <summary>How a MIME message is read and written.</summary>
    [Flags]
    public enum MimeOptions : long
    {
        None = 0,
        /// <summary>Unparsable header lines are skipped (Pop3's c_BX.D).</summary>
        IgnoreUnparsableHeaders = 1 << 3,
        /// <summary>Invalid MIME structure is accepted (Pop3's c_BX.F).</summary>
        IgnoreInvalidMime = 1 << 5,
        /// <summary>Only the header block is read (Pop3's c_BX.J).</summary>
        HeadersOnly = 1 << 9,
        /// <summary>The body is kept as read.</summary>
        KeepRawContent = 1 << 10,
        /// <summary>The whole message is read.</summary>
        LoadFull = 1 << 11,
        /// <summary>Saving writes headers and body in a form fit for transport (encoded words, 7-bit lines).</summary>
        EncodeForTransport = 1 << 12,
    }

    /// <summary>A Content-Type value: the media type and its parameters.</summary>
    public class ContentType
    {
        private readonly string mediaType;
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ContentType(string mediaType)
        {
            this.mediaType = mediaType.Trim().ToLowerInvariant();
        }

        public string MediaType
        {
            get { return mediaType; }
        }

        public IDictionary<string, string> Parameters
        {
            get { return parameters; }
        }

        public string CharSet
        {
            get { string value; return parameters.TryGetValue("charset", out value) ? value : null; }
            set { parameters["charset"] = value; }
        }

        public string Boundary
        {
            get { string value; return parameters.TryGetValue("boundary", out value) ? value : null; }
            set { parameters["boundary"] = value; }
        }

        /// <summary>Reads "type/subtype; name=value; name=\"value\"".</summary>
        public static ContentType Parse(string text)
        {
            string[] items = text.Split(';');
            ContentType type = new ContentType(items[0]);
            for (int i = 1; i < items.Length; i++)
            {
                int equals = items[i].IndexOf('=');
                if (equals > 0)
                    type.parameters[items[i].Substring(0, equals).Trim()] = items[i].Substring(equals + 1).Trim().Trim('"');
            }
            return type;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(mediaType);
            foreach (KeyValuePair<string, string> parameter in parameters)
                builder.Append("; ").Append(parameter.Key).Append("=\"").Append(parameter.Value).Append('"');
            return builder.ToString();
        }
    }

    /// <summary>A MIME entity: its headers and either its content or its parts.</summary>
    public class MimeEntity : MessageParsedEnvelope
    {
        private readonly List<MimeEntity> parts = new List<MimeEntity>();
        private byte[] content = new byte[0];
        private TransferEncoding transferEncoding = TransferEncoding.SevenBit;
        private bool locked;
        private byte[] rawContent;

        /// <summary>The media type (text/plain when the entity has no Content-Type header).</summary>
        public ContentType ContentType
        {
            get
            {
                Header header = Headers["Content-Type"];
                return header == null ? new ContentType("text/plain") : ContentType.Parse(header.Value.ToString());
            }
            set { SetHeader("Content-Type", value == null ? null : value.ToString()); }
        }

        public bool IsMultipart
        {
            get { return ContentType.MediaType.StartsWith("multipart/", StringComparison.Ordinal); }
        }

        /// <summary>The parts of a multipart entity.</summary>
        public List<MimeEntity> Parts
        {
            get { return parts; }
        }

        /// <summary>The message inside a message/rfc822 entity, if any.</summary>
        public MimeMessage EmbeddedMessage { get; set; }

        public TransferEncoding TransferEncoding
        {
            get { return transferEncoding; }
            set { transferEncoding = value; }
        }

        /// <summary>Whether the content is kept as read, so its transfer encoding cannot be changed.</summary>
        public bool IsLocked
        {
            get { return locked; }
        }

        /// <summary>Sets the decoded content with its media type; 7-bit text stays as is, other data is encoded.</summary>
        public void SetContent(byte[] data, string mediaType, string charset)
        {
            content = data;
            locked = false;
            ContentType type = new ContentType(mediaType);
            if (charset != null)
                type.CharSet = charset;
            ContentType = type;
            bool sevenBit = true;
            foreach (byte b in data)
            {
                if (b >= 128 || b == 0)
                {
                    sevenBit = false;
                    break;
                }
            }
            transferEncoding = sevenBit ? TransferEncoding.SevenBit : (mediaType.StartsWith("text/") ? TransferEncoding.QuotedPrintable : TransferEncoding.Base64);
        }

        /// <summary>Sets a text body (UTF-8 when not ASCII).</summary>
        public void SetBodyText(string text)
        {
            bool ascii = true;
            foreach (char ch in text)
            {
                if (ch >= 128)
                {
                    ascii = false;
                    break;
                }
            }
            SetContent((ascii ? Encoding.ASCII : Encoding.UTF8).GetBytes(text.Replace("\r\n", "\n").Replace("\n", "\r\n")), "text/plain", ascii ? "us-ascii" : "utf-8");
        }

        /// <summary>The decoded content of a single-part entity.</summary>
        public byte[] GetContent()
        {
            return content;
        }

        internal void SetRawContent(byte[] raw)
        {
            rawContent = raw;
            locked = true;
            Header header = Headers["Content-Transfer-Encoding"];
            transferEncoding = ParseEncoding(header == null ? null : header.Value.ToString());
        }

        private static TransferEncoding ParseEncoding(string text)
        {
            switch ((text ?? "7bit").Trim().ToLowerInvariant())
            {
                case "7bit": return TransferEncoding.SevenBit;
                case "8bit": return TransferEncoding.EightBit;
                case "binary": return TransferEncoding.Binary;
                case "quoted-printable": return TransferEncoding.QuotedPrintable;
                case "base64": return TransferEncoding.Base64;
                default: return TransferEncoding.Unknown;
            }
        }

        private static string EncodingName(TransferEncoding encoding)
        {
            switch (encoding)
            {
                case TransferEncoding.EightBit: return "8bit";
                case TransferEncoding.Binary: return "binary";
                case TransferEncoding.QuotedPrintable: return "quoted-printable";
                case TransferEncoding.Base64: return "base64";
                default: return "7bit";
            }
        }

        /// <summary>Reads the header block up to the first empty line, unfolding and parsing each field.</summary>
        internal void ReadHeaders(Stream stream, MimeOptions options)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            string name = null;
            StringBuilder value = new StringBuilder();
            while (true)
            {
                string line = ReadLine(stream, latin1);
                if (line == null || line.Length == 0)
                    break;
                if ((line[0] == ' ' || line[0] == '\t') && name != null)
                {
                    value.Append("\r\n").Append(line);
                    continue;
                }
                if (name != null)
                    AddHeader(name, value.ToString(), options);
                name = null;
                int colon = line.IndexOf(':');
                if (colon <= 0 || line.Substring(0, colon).Trim().IndexOf(' ') >= 0)
                {
                    if ((options & MimeOptions.IgnoreUnparsableHeaders) == 0)
                        throw new MimeException("Invalid header line: " + line, MimeExceptionStatus.HeaderParserError);
                    continue;
                }
                name = line.Substring(0, colon).Trim();
                value.Length = 0;
                value.Append(line, colon + 1, line.Length - colon - 1);
            }
            if (name != null)
                AddHeader(name, value.ToString(), options);
        }

        private void AddHeader(string name, string rawValue, MimeOptions options)
        {
            // Header text is 8-bit: undeclared UTF-8 in it is read as such, other bytes as Latin-1.
            byte[] bytes = Encoding.GetEncoding(28591).GetBytes(rawValue);
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                text = rawValue;
            }
            try
            {
                Headers.Add(new Header(name, text, true));
            }
            catch (Exception ex) when (!(ex is MimeException))
            {
                if ((options & MimeOptions.IgnoreUnparsableHeaders) == 0)
                    throw new MimeException("Unparsable header " + name + ".", ex);
            }
        }

        private static string ReadLine(Stream stream, Encoding encoding)
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    break;
                line.WriteByte((byte)b);
            }
            if (b < 0 && line.Length == 0)
                return null;
            int count = (int)line.Length;
            byte[] bytes = line.GetBuffer();
            if (count > 0 && bytes[count - 1] == '\r')
                count--;
            return encoding.GetString(bytes, 0, count);
        }

        /// <summary>
        /// Reads a body: a multipart body into its parts (between "--boundary" lines), a message/rfc822 body into
        /// its embedded message, any other body into its decoded content. A multipart body without its closing
        /// boundary throws, unless the options accept invalid MIME.
        /// </summary>
        internal void ParseBody(byte[] raw, MimeOptions options)
        {
            Header encodingHeader = Headers["Content-Transfer-Encoding"];
            transferEncoding = ParseEncoding(encodingHeader == null ? null : encodingHeader.Value.ToString());
            string boundary = ContentType.Boundary;
            if (IsMultipart && boundary != null)
            {
                string text = Encoding.GetEncoding(28591).GetString(raw);
                string delimiter = "--" + boundary;
                int start = text.StartsWith(delimiter, StringComparison.Ordinal) ? 0 : text.IndexOf("\n" + delimiter, StringComparison.Ordinal);
                bool closed = false;
                while (start >= 0)
                {
                    int lineEnd = text.IndexOf('\n', start + 1);
                    if (lineEnd < 0)
                        break;
                    if (text.Substring(start, lineEnd - start).Trim().EndsWith(delimiter + "--", StringComparison.Ordinal))
                    {
                        closed = true;
                        break;
                    }
                    int next = text.IndexOf("\n" + delimiter, lineEnd, StringComparison.Ordinal);
                    int end = next < 0 ? text.Length : next;
                    if (end > lineEnd + 1 && text[end - 1] == '\r')
                        end--;
                    byte[] partBytes = Encoding.GetEncoding(28591).GetBytes(text.Substring(lineEnd + 1, Math.Max(0, end - lineEnd - 1)));
                    MimeEntity part = new MimeEntity();
                    MemoryStream partStream = new MemoryStream(partBytes);
                    part.ReadHeaders(partStream, options);
                    MemoryStream partBody = new MemoryStream();
                    partStream.CopyTo(partBody);
                    part.ParseBody(partBody.ToArray(), options);
                    parts.Add(part);
                    start = next;
                }
                if (!closed && (options & MimeOptions.IgnoreInvalidMime) == 0)
                    throw new MimeException("The multipart body has no closing boundary \"" + delimiter + "--\".", MimeExceptionStatus.ParserError);
            }
            else if (ContentType.MediaType == "message/rfc822")
            {
                MimeMessage message = new MimeMessage();
                message.Options = options;
                message.Load(new MemoryStream(raw));
                EmbeddedMessage = message;
            }
            else
            {
                content = Decode(raw, transferEncoding);
            }
        }

        private static byte[] Decode(byte[] raw, TransferEncoding encoding)
        {
            if (encoding == TransferEncoding.Base64)
            {
                StringBuilder text = new StringBuilder();
                foreach (byte b in raw)
                {
                    if ((b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || b == '+' || b == '/' || b == '=')
                        text.Append((char)b);
                }
                return Convert.FromBase64String(text.ToString());
            }
            if (encoding != TransferEncoding.QuotedPrintable)
                return raw;
            MemoryStream output = new MemoryStream();
            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] != '=')
                {
                    output.WriteByte(raw[i]);
                    continue;
                }
                if (i + 2 < raw.Length && raw[i + 1] == '\r' && raw[i + 2] == '\n')
                {
                    i += 2;
                    continue;
                }
                if (i + 1 < raw.Length && raw[i + 1] == '\n')
                {
                    i += 1;
                    continue;
                }
                int high = i + 1 < raw.Length ? HeaderUtil.DecodeHexDigit(raw[i + 1]) : -1;
                int low = i + 2 < raw.Length ? HeaderUtil.DecodeHexDigit(raw[i + 2]) : -1;
                if (high < 0 || low < 0)
                {
                    output.WriteByte(raw[i]);
                    continue;
                }
                output.WriteByte((byte)(high * 16 + low));
                i += 2;
            }
            return output.ToArray();
        }

        /// <summary>The decoded text of a text part, in its charset (UTF-8 when it names none).</summary>
        public string GetText()
        {
            string charset = ContentType.CharSet;
            Encoding encoding;
            try
            {
                encoding = charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            }
            catch (ArgumentException)
            {
                encoding = Encoding.UTF8;
            }
            return encoding.GetString(content);
        }

        /// <summary>Writes the headers and the body (parts between boundaries, or the encoded content).</summary>
        internal void Write(Stream output)
        {
            if (IsMultipart)
            {
                ContentType type = ContentType;
                if (type.Boundary == null)
                {
                    type.Boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
                    ContentType = type;
                }
            }
            if (!locked && !IsMultipart && EmbeddedMessage == null)
                SetHeader("Content-Transfer-Encoding", EncodingName(transferEncoding));
            HeaderTextWriter writer = new HeaderTextWriter(output, Encoding.UTF8);
            foreach (Header header in Headers)
            {
                writer.Write(header.Name);
                writer.Write(header.RawValue != null ? ":" : ": ");
                if (header.RawValue != null)
                    writer.Write(header.RawValue);
                else if (header.Value is IHeader)
                    ((IHeader)header.Value).Encode(writer);
                else
                    HeaderEncoder.Encode(writer, Convert.ToString(header.Value, CultureInfo.InvariantCulture), true, false, 76);
                writer.Write("\r\n");
            }
            writer.Write("\r\n");
            writer.Flush();
            if (locked)
            {
                output.Write(rawContent, 0, rawContent.Length);
            }
            else if (IsMultipart && parts.Count > 0)
            {
                byte[] boundary = Encoding.ASCII.GetBytes("--" + ContentType.Boundary);
                foreach (MimeEntity part in parts)
                {
                    output.Write(boundary, 0, boundary.Length);
                    output.Write(new byte[] { 13, 10 }, 0, 2);
                    part.Write(output);
                    output.Write(new byte[] { 13, 10 }, 0, 2);
                }
                output.Write(boundary, 0, boundary.Length);
                output.Write(Encoding.ASCII.GetBytes("--\r\n"), 0, 4);
            }
            else if (EmbeddedMessage != null)
            {
                EmbeddedMessage.Write(output);
            }
            else
            {
                byte[] body = locked ? rawContent : Encode(content, transferEncoding);
                output.Write(body, 0, body.Length);
            }
        }

        private static byte[] Encode(byte[] data, TransferEncoding encoding)
        {
            if (encoding == TransferEncoding.Base64)
                return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks) + "\r\n");
            if (encoding != TransferEncoding.QuotedPrintable)
                return data;
            StringBuilder builder = new StringBuilder();
            int column = 0;
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                if (b == '\r' && i + 1 < data.Length && data[i + 1] == '\n')
                {
                    builder.Append("\r\n");
                    i++;
                    column = 0;
                    continue;
                }
                string token = (b >= 33 && b <= 126 && b != '=') || b == ' ' ? ((char)b).ToString() : "=" + b.ToString("X2", CultureInfo.InvariantCulture);
                if (column + token.Length > 75)
                {
                    builder.Append("=\r\n");
                    column = 0;
                }
                builder.Append(token);
                column += token.Length;
            }
            return Encoding.ASCII.GetBytes(builder.ToString());
        }
    }

    /// <summary>A MIME message: the top entity with the envelope headers.</summary>
    public class MimeMessage : MimeEntity
    {
        public MimeMessage()
        {
        }

        /// <summary>The read and write options.</summary>
        public MimeOptions Options { get; set; }

        /// <summary>The envelope id given to the server (DSN ENVID), or null.</summary>
        public string EnvelopeId { get; set; }

        public new MailDateTime Date
        {
            get { return base.Date; }
            set { SetHeader("Date", value); }
        }

        public MessageIdentifier MessageId
        {
            get { return MessageIdentifier; }
            set { SetHeader("Message-ID", value); }
        }

        public new MailAddress Sender
        {
            get { return base.Sender; }
            set { SetHeader("Sender", value); }
        }

        public MailAddressCollection Cc
        {
            get { return CC; }
        }

        public new string Subject
        {
            get { return base.Subject; }
            set { SetHeader("Subject", value); }
        }

        /// <summary>
        /// Reads a message: its header block (unfolded, each field parsed), then, unless only the headers are asked
        /// for, the rest as its raw body, which is also read into parts (multipart) and decoded content. A line that
        /// is no "name: value" field throws a MimeException unless the options accept unparsable headers.
        /// </summary>
        public void Load(Stream stream)
        {
            ReadHeaders(stream, Options);
            if ((Options & MimeOptions.HeadersOnly) == 0)
            {
                MemoryStream rest = new MemoryStream();
                stream.CopyTo(rest);
                SetRawContent(rest.ToArray());
                ParseBody(rest.ToArray(), Options);
            }
        }

        /// <summary>Reads a message from a file.</summary>
        public void Load(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                Load(stream);
        }

        /// <summary>Writes the message (MIME-Version added to a message built in code).</summary>
        public void Save(Stream output)
        {
            if (!IsLocked && !Headers.Contains("MIME-Version"))
                Headers.Add(new Header("MIME-Version", "1.0"));
            Write(output);
        }

        /// <summary>The saved message as a readable stream.</summary>
        public Stream GetContentStream()
        {
            MemoryStream stream = new MemoryStream();
            Save(stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>A copy of the message (its saved form, read again).</summary>
        public MimeMessage Clone()
        {
            MimeMessage copy = new MimeMessage();
            copy.Options = Options | MimeOptions.LoadFull;
            copy.Load(GetContentStream());
            copy.Options = Options;
            copy.EnvelopeId = EnvelopeId;
            return copy;
        }
    }
}
