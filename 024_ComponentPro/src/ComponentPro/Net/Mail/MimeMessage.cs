using System;
using System.Collections;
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
        /// <summary>TNEF, RTF and uuencoded content is left as it is (MailMessage's c_BX.B).</summary>
        NoContentProcessing = 1 << 1,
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
        /// <summary>A single body view that is not text/plain is saved as the message body, with no multipart/alternative
        /// around it (MailMessage's c_BX.T).</summary>
        SingleViewUnwrapped = 1 << 19,
        /// <summary>A body or attachment decoded from TNEF is shown inline (TnefDecoder's ForceInline).</summary>
        ForceInline = 1 << 24,
        /// <summary>Outlook properties of an .msg file are kept as X-Outlook headers (MailMessage's c_BX.U).</summary>
        OutlookProperties = 1 << 26,
        /// <summary>An RTF body is not turned into HTML (MailMessage's c_BX.W).</summary>
        NoRtfConversion = 1 << 27,
        /// <summary>An RTF body from TNEF becomes a view, not an attachment (TnefDecoder's RtfBodyAsAlternateView).</summary>
        RtfBodyAsAlternateView = 1 << 25,
    }

    /// <summary>The parameters of a Content-Type or Content-Disposition value; a missing one reads as null.</summary>
    public class HeaderParameterCollection : Dictionary<string, string>
    {
        public HeaderParameterCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public new string this[string name]
        {
            get { string value; return TryGetValue(name, out value) ? value : null; }
            set { base[name] = value; }
        }

        /// <summary>Reads the "; name=value; name=\"value\"" items after the first one.</summary>
        internal void Parse(string[] items)
        {
            for (int i = 1; i < items.Length; i++)
            {
                int equals = items[i].IndexOf('=');
                if (equals > 0)
                    base[items[i].Substring(0, equals).Trim()] = HeaderUtil.DecodeEncodedWords(items[i].Substring(equals + 1).Trim().Trim('"'));
            }
        }

        internal void Write(StringBuilder builder)
        {
            foreach (KeyValuePair<string, string> parameter in this)
                builder.Append("; ").Append(parameter.Key).Append("=\"").Append(parameter.Value).Append('"');
        }
    }

    /// <summary>A Content-Disposition value: inline or attachment, with its file name.</summary>
    public class ContentDisposition : IHeader
    {
        private string disposition;
        private readonly HeaderParameterCollection parameters = new HeaderParameterCollection();

        public ContentDisposition(string disposition)
        {
            this.disposition = disposition.Trim().ToLowerInvariant();
        }

        public string Disposition
        {
            get { return disposition; }
        }

        /// <summary>Whether the content is shown inline (else it is an attachment).</summary>
        public bool Inline
        {
            get { return disposition == "inline"; }
            set { disposition = value ? "inline" : "attachment"; }
        }

        public HeaderParameterCollection Parameters
        {
            get { return parameters; }
        }

        public string FileName
        {
            get { return parameters["filename"]; }
            set { parameters["filename"] = value; }
        }

        public static ContentDisposition Parse(string text)
        {
            string[] items = text.Split(';');
            ContentDisposition value = new ContentDisposition(items[0]);
            value.parameters.Parse(items);
            return value;
        }

        public void Encode(TextWriter writer)
        {
            writer.Write(ToString());
        }

        public IHeader Clone()
        {
            return Parse(ToString());
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(disposition);
            parameters.Write(builder);
            return builder.ToString();
        }
    }

    /// <summary>A Content-Transfer-Encoding value: its name as written and the encoding it names.</summary>
    public class ContentTransferEncoding : IHeader
    {
        private readonly string name;

        public ContentTransferEncoding(string name)
        {
            this.name = name.Trim().ToLowerInvariant();
        }

        public ContentTransferEncoding(TransferEncoding encoding)
        {
            name = MimeEntity.EncodingName(encoding);
            if (encoding == TransferEncoding.Unknown || !Enum.IsDefined(typeof(TransferEncoding), encoding))
                name = "x-unknown";
        }

        public TransferEncoding Encoding
        {
            get { return MimeEntity.ParseEncoding(name); }
        }

        /// <summary>The encoding (ImapMessagePart's name for it).</summary>
        internal TransferEncoding EncodingType
        {
            get { return Encoding; }
        }

        /// <summary>Whether the encoding is one that is known.</summary>
        public bool IsValid
        {
            get { return Encoding != TransferEncoding.Unknown; }
        }

        /// <summary>A stream that takes encoded content and writes it decoded to the output when it is closed.</summary>
        internal Stream CreateDecodingStream(Stream output)
        {
            return new DecodingStream(output, Encoding);
        }

        private class DecodingStream : MemoryStream
        {
            private readonly Stream output;
            private readonly TransferEncoding encoding;
            private bool written;

            public DecodingStream(Stream output, TransferEncoding encoding)
            {
                this.output = output;
                this.encoding = encoding;
            }

            public override void Flush()
            {
                if (!written)
                {
                    written = true;
                    byte[] decoded = MimeEntity.Decode(ToArray(), encoding);
                    output.Write(decoded, 0, decoded.Length);
                    output.Flush();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    Flush();
                base.Dispose(disposing);
            }
        }

        public void Encode(TextWriter writer)
        {
            writer.Write(name);
        }

        public IHeader Clone()
        {
            return new ContentTransferEncoding(name);
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>A Content-Type value: the media type and its parameters.</summary>
    public class ContentType : IHeader
    {
        private readonly string mediaType;
        private readonly HeaderParameterCollection parameters = new HeaderParameterCollection();

        public ContentType(string mediaType)
        {
            this.mediaType = mediaType.Trim().ToLowerInvariant();
        }

        public string MediaType
        {
            get { return mediaType; }
        }

        public HeaderParameterCollection Parameters
        {
            get { return parameters; }
        }

        public string CharSet
        {
            get { return parameters["charset"]; }
            set { parameters["charset"] = value; }
        }

        public string Boundary
        {
            get { return parameters["boundary"]; }
            set { parameters["boundary"] = value; }
        }

        /// <summary>Reads "type/subtype; name=value; name=\"value\"".</summary>
        /// <summary>Whether the text is a media type: "type/subtype" with token characters.</summary>
        internal static bool IsValidMediaType(string text)
        {
            int slash = text.IndexOf('/');
            if (slash <= 0 || slash == text.Length - 1 || slash != text.LastIndexOf('/'))
                return false;
            foreach (char ch in text)
            {
                if (ch <= ' ' || ch >= 127 || "()<>@,;:\\\"[]?=".IndexOf(ch) >= 0)
                    return false;
            }
            return true;
        }

        public static ContentType Parse(string text)
        {
            string[] items = text.Split(';');
            ContentType type = new ContentType(items[0].Length == 0 ? "text/plain" : items[0]);
            type.parameters.Parse(items);
            return type;
        }

        public void Encode(TextWriter writer)
        {
            writer.Write(ToString());
        }

        public IHeader Clone()
        {
            return Parse(ToString());
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(mediaType);
            parameters.Write(builder);
            return builder.ToString();
        }
    }

    /// <summary>A MIME entity: its headers and either its content or its parts.</summary>
    public partial class MimeEntity : MessageParsedEnvelope
    {
        private readonly List<MimeEntity> parts = new List<MimeEntity>();
        private byte[] content = new byte[0];
        private TransferEncoding transferEncoding = TransferEncoding.SevenBit;
        private bool locked;
        private byte[] rawContent;
        private MimeEntityKind kind;
        private ContentType contentType;

        /// <summary>The media type (text/plain when the entity has no Content-Type header).</summary>
        public ContentType ContentType
        {
            get
            {
                // The type is kept beside the header list, so that it stays when MailMessage lays the message
                // headers over an entity (its content headers removed first).
                if (contentType == null)
                {
                    Header header = Headers["Content-Type"];
                    if (header == null)
                        return new ContentType("text/plain");
                    contentType = header.Value as ContentType ?? ContentType.Parse(header.Value.ToString());
                }
                return contentType;
            }
            set
            {
                contentType = value;
                SetHeader("Content-Type", value);
            }
        }

        /// <summary>What the entity holds: content, parts, a message, or signed or enveloped data.</summary>
        public MimeEntityKind Kind
        {
            get
            {
                if (kind != MimeEntityKind.Simple)
                    return kind;
                MimeEntityKind secured = SecuredKind();
                if (secured != MimeEntityKind.Simple)
                    return secured;
                if (IsMultipart)
                    return MimeEntityKind.Multipart;
                return EmbeddedMessage != null ? MimeEntityKind.Message : MimeEntityKind.Simple;
            }
            internal set { kind = value; }
        }


        /// <summary>The text before the first boundary of a multipart body.</summary>
        public string Preamble { get; set; }

        /// <summary>The text after the closing boundary of a multipart body.</summary>
        public string Epilogue { get; set; }

        /// <summary>The charset of text that names none.</summary>
        public Encoding DefaultCharset { get; set; }

        /// <summary>The read and write options.</summary>
        public MimeOptions Options { get; set; }

        /// <summary>Whether parse problems are passed over without trace messages.</summary>
        internal bool Silent { get; set; }

        internal ComponentPro.Diagnostics.XTrace Logger { get; set; }

        /// <summary>Whether the content may not be changed (it was received, signed or encrypted).</summary>
        public bool ReadOnly { get; set; }

        public event MimeUnparsableHeaderEventHandler UnparsableHeader;

        public ContentDisposition ContentDisposition
        {
            get { return Headers.GetValue("Content-Disposition") as ContentDisposition; }
            set { SetHeader("Content-Disposition", value); }
        }

        public MessageIdentifier ContentId
        {
            get { return Headers.GetValue("Content-ID") as MessageIdentifier; }
            set { SetHeader("Content-ID", value); }
        }

        /// <summary>The Content-Transfer-Encoding as written (the entity's own encoding when absent).</summary>
        public ContentTransferEncoding ContentTransferEncoding
        {
            get { return Headers.GetValue("Content-Transfer-Encoding") as ContentTransferEncoding ?? new ContentTransferEncoding(EncodingName(transferEncoding)); }
        }

        /// <summary>The file name: Content-Disposition's filename, else Content-Type's name; set into the
        /// Content-Disposition.</summary>
        public string FileName
        {
            get
            {
                ContentDisposition disposition = ContentDisposition;
                string name = disposition != null ? disposition.FileName : null;
                return name ?? ContentType.Parameters["name"];
            }
            set
            {
                ContentDisposition disposition = ContentDisposition ?? new ContentDisposition("attachment");
                disposition.FileName = value;
                ContentDisposition = disposition;
            }
        }

        /// <summary>Sets the content from a stream, with its file name (or null) and media type.</summary>
        public void SetContent(Stream content, string fileName, string mediaType)
        {
            MemoryStream data = new MemoryStream();
            content.CopyTo(data);
            SetContent(data.ToArray(), mediaType ?? "application/octet-stream", null);
            if (fileName != null)
            {
                ContentType type = ContentType;
                type.Parameters["name"] = fileName;
                ContentType = type;
                ContentDisposition disposition = new ContentDisposition("attachment");
                disposition.FileName = fileName;
                ContentDisposition = disposition;
            }
        }

        public void SetContentFromFile(string fileName, string contentFileName, string mediaType)
        {
            using (FileStream stream = File.OpenRead(fileName))
                SetContent(stream, contentFileName ?? Path.GetFileName(fileName), mediaType);
        }

        /// <summary>A copy of the entity (headers, content and parts).</summary>
        public MimeEntity Clone()
        {
            return CopyTo(new MimeEntity());
        }

        /// <summary>A copy of the entity as a message.</summary>
        internal MimeMessage CloneMessage()
        {
            return (MimeMessage)CopyTo(new MimeMessage());
        }

        protected MimeEntity CopyTo(MimeEntity copy)
        {
            foreach (Header header in Headers)
                copy.Headers.Add(header.Clone());
            copy.contentType = contentType == null ? null : (ContentType)contentType.Clone();
            copy.content = content;
            copy.rawContent = rawContent;
            copy.locked = locked;
            copy.transferEncoding = transferEncoding;
            foreach (MimeEntity part in parts)
                copy.parts.Add(part.Clone());
            copy.EmbeddedMessage = EmbeddedMessage;
            copy.kind = kind;
            copy.innerContent = innerContent;
            copy.SignaturePart = SignaturePart;
            copy.envelopedAlgorithm = envelopedAlgorithm;
            copy.Preamble = Preamble;
            copy.Epilogue = Epilogue;
            copy.DefaultCharset = DefaultCharset;
            copy.Options = Options;
            copy.Silent = Silent;
            copy.Logger = Logger;
            return copy;
        }

        /// <summary>The decoded text in the given charset.</summary>
        internal string GetText(Encoding encoding)
        {
            return encoding.GetString(content);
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

        internal static TransferEncoding ParseEncoding(string text)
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

        internal static string EncodingName(TransferEncoding encoding)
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
                Headers.Add(new Header(name, rawValue, text));
            }
            catch (Exception ex) when (!(ex is MimeException))
            {
                if ((options & MimeOptions.IgnoreUnparsableHeaders) == 0)
                    throw new MimeException("Unparsable header " + name + ".", ex);
                if (UnparsableHeader != null)
                    UnparsableHeader(this, new MimeUnparsableHeaderEventArgs(name, rawValue, ex));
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
                        lineEnd = text.Length;
                    if (text.Substring(start, lineEnd - start).Trim().EndsWith(delimiter + "--", StringComparison.Ordinal))
                    {
                        closed = true;
                        break;
                    }
                    if (lineEnd >= text.Length)
                        break;
                    int next = text.IndexOf("\n" + delimiter, lineEnd, StringComparison.Ordinal);
                    int end = next < 0 ? text.Length : next;
                    if (end > lineEnd + 1 && text[end - 1] == '\r')
                        end--;
                    byte[] partBytes = Encoding.GetEncoding(28591).GetBytes(text.Substring(lineEnd + 1, Math.Max(0, end - lineEnd - 1)));
                    MimeEntity part = new MimeEntity();
                    part.DefaultCharset = DefaultCharset;
                    part.UnparsableHeader = UnparsableHeader;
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

        internal static byte[] Decode(byte[] raw, TransferEncoding encoding)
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
                encoding = charset == null ? (DefaultCharset ?? Encoding.UTF8) : Encoding.GetEncoding(charset);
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
            else if (locked && transferEncoding != TransferEncoding.SevenBit && !Headers.Contains("Content-Transfer-Encoding"))
                Headers.Add(new Header("Content-Transfer-Encoding", EncodingName(transferEncoding)));
            if (contentType != null && !Headers.Contains("Content-Type"))
                Headers.Add(new Header("Content-Type", contentType));
            HeaderTextWriter writer = new HeaderTextWriter(output, Encoding.UTF8);
            foreach (Header header in Headers)
            {
                if (header.RawValue == null && header.Value is ICollection && ((ICollection)header.Value).Count == 0)
                    continue;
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
                if (!string.IsNullOrEmpty(Preamble))
                {
                    byte[] preamble = Encoding.ASCII.GetBytes(Preamble + "\r\n");
                    output.Write(preamble, 0, preamble.Length);
                }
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
            get { return Addresses("Cc"); }
            set { SetHeader("Cc", value); }
        }

        public new MailAddressCollection From
        {
            get { return Addresses("From"); }
            set { SetHeader("From", value); }
        }

        public new MailAddressCollection To
        {
            get { return Addresses("To"); }
            set { SetHeader("To", value); }
        }

        public new MailAddressCollection ReplyTo
        {
            get { return Addresses("Reply-To"); }
            set { SetHeader("Reply-To", value); }
        }

        public new MailAddressCollection Bcc
        {
            get { return Addresses("Bcc"); }
            set { SetHeader("Bcc", value); }
        }

        /// <summary>The message identifiers this message replies to (kept in the message when changed).</summary>
        public new MessageIdentifierCollection InReplyTo
        {
            get
            {
                MessageIdentifierCollection list = Headers.GetValue("In-Reply-To") as MessageIdentifierCollection;
                if (list == null)
                    SetHeader("In-Reply-To", list = new MessageIdentifierCollection());
                return list;
            }
            set { SetHeader("In-Reply-To", value); }
        }

        /// <summary>The priority from X-Priority (1-2 high, 4-5 low).</summary>
        public MailPriority Priority
        {
            get
            {
                string text = Headers.GetRaw("X-Priority");
                if (string.IsNullOrEmpty(text))
                    return MailPriority.Normal;
                if (text[0] == '1' || text[0] == '2')
                    return MailPriority.High;
                return (text[0] == '4' || text[0] == '5') ? MailPriority.Low : MailPriority.Normal;
            }
            set { SetHeader("X-Priority", value == MailPriority.High ? "1 (Highest)" : value == MailPriority.Low ? "5 (Lowest)" : null); }
        }

        /// <summary>The address list of the header, kept in the message so that additions to it stay.</summary>
        private MailAddressCollection Addresses(string name)
        {
            MailAddressCollection list = Headers.GetValue(name) as MailAddressCollection;
            if (list == null)
                SetHeader(name, list = new MailAddressCollection());
            return list;
        }

        public new string Subject
        {
            get { return base.Subject ?? string.Empty; }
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
        public new MimeMessage Clone()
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
