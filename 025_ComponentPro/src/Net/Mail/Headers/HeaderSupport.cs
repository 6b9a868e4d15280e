using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

// The RFC 5322 header reading helpers that 025's header classes (MailAddress, MessageIdentifierCollection,
// HeaderEncoder, MimeVersion) call and no part holds, written from those calls: the reader HeaderParser, the
// addr-spec AddrSpec, the display-name Phrase, the encoded-word atom MimeAtom, the character tests HeaderUtil, the
// message identifier and the header value collection base. Encoded words (RFC 2047) are decoded by MimeKit.
namespace ComponentPro.Net.Mail.Headers
{
    /// <summary>Reads a header value: whitespace and comments (CFWS), atoms, quoted strings, comments.</summary>
    internal class HeaderParser
    {
        private readonly string text;
        private int position;

        public HeaderParser(string text)
        {
            this.text = text ?? string.Empty;
        }

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool EOF
        {
            get { return position >= text.Length; }
        }

        public char Current
        {
            get { return text[position]; }
        }

        public char ReadChar()
        {
            return text[position++];
        }

        public void SkipCFWS()
        {
            while (!EOF)
            {
                char ch = Current;
                if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
                    position++;
                else if (ch == '(')
                    ReadComment();
                else
                    break;
            }
        }

        /// <summary>Skips CFWS and any of the given separators.</summary>
        public void SkipCFWS(params char[] separators)
        {
            while (true)
            {
                SkipCFWS();
                if (EOF || Array.IndexOf(separators, Current) < 0)
                    return;
                position++;
            }
        }

        /// <summary>Reads a comment, parentheses included (nested comments and quoted pairs too).</summary>
        public string ReadComment()
        {
            int start = position;
            int depth = 0;
            while (!EOF)
            {
                char ch = ReadChar();
                if (ch == '\\' && !EOF)
                    position++;
                else if (ch == '(')
                    depth++;
                else if (ch == ')' && --depth == 0)
                    break;
            }
            return text.Substring(start, position - start);
        }

        /// <summary>Reads a quoted string's contents, without the quotes, quoted pairs resolved.</summary>
        public string ReadQuotedString()
        {
            StringBuilder builder = new StringBuilder();
            position++;
            while (!EOF)
            {
                char ch = ReadChar();
                if (ch == '"')
                    break;
                if (ch == '\\' && !EOF)
                    ch = ReadChar();
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>Reads an atom (token characters and non-ASCII), which may be an encoded word, or a quoted string.</summary>
        public Word ReadToken()
        {
            if (!EOF && Current == '"')
                return new QuotedString(ReadQuotedString());
            int start = position;
            while (!EOF && (HeaderUtil.IsAtomCharacter(Current) || Current == '.' || Current >= 128))
                position++;
            if (position == start && !EOF)
                position++;
            return MimeAtom.Parse(new Atom(text.Substring(start, position - start)));
        }

        /// <summary>
        /// Reads a dot-atom or quoted local part or domain up to one of the stop characters, or up to whitespace or a
        /// comment after it (a trailing comment is left for the caller).
        /// </summary>
        internal string ReadDotAtom(string stops)
        {
            StringBuilder builder = new StringBuilder();
            while (!EOF && stops.IndexOf(Current) < 0)
            {
                char ch = Current;
                if (builder.Length > 0 && (ch == '(' || ch == ' ' || ch == '\t') && !ContinuesAfterSpace(stops))
                    break;
                if (ch == '"')
                    builder.Append(HeaderUtil.QuoteString(ReadQuotedString(), '"', '"'));
                else if (ch == '(')
                    ReadComment();
                else if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
                    position++;
                else
                    builder.Append(ReadChar());
            }
            return builder.ToString();
        }

        private bool ContinuesAfterSpace(string stops)
        {
            int saved = position;
            SkipCFWS();
            bool continues = !EOF && (Current == '@' || Current == '.') && stops.IndexOf(Current) < 0;
            if (!continues)
                position = saved;
            return continues;
        }
    }

    /// <summary>A quoted-string word (its contents, unquoted).</summary>
    internal class QuotedString : Word
    {
        public QuotedString(string contents) : base(contents)
        {
        }
    }

    /// <summary>An atom that may be an RFC 2047 encoded word: Parse gives the decoded text.</summary>
    internal class MimeAtom : Word
    {
        private MimeAtom(string decoded) : base(decoded)
        {
        }

        public static Word Parse(Atom atom)
        {
            string value = atom.ToString();
            if (value.StartsWith("=?") && value.EndsWith("?="))
                return new MimeAtom(HeaderUtil.DecodeEncodedWords(value));
            return atom;
        }
    }

    /// <summary>An addr-spec (local-part@domain) or the verbatim text of a group or an unparsable address.</summary>
    internal class AddrSpec
    {
        public static readonly AddrSpec Empty = new AddrSpec(string.Empty, null);

        private readonly string localPart;
        private readonly string domain;

        public AddrSpec(string localPart, string domain)
        {
            this.localPart = localPart ?? string.Empty;
            this.domain = domain;
        }

        public string LocalPart
        {
            get { return localPart; }
        }

        public string Domain
        {
            get { return domain; }
        }

        public bool IsEmpty
        {
            get { return localPart.Length == 0 && string.IsNullOrEmpty(domain); }
        }

        /// <summary>Reads "&lt;local@domain&gt;" or "local@domain"; null when there is no address there.</summary>
        public static AddrSpec Parse(HeaderParser reader)
        {
            reader.SkipCFWS();
            if (reader.EOF)
                return null;
            bool bracketed = reader.Current == '<';
            if (bracketed)
                reader.ReadChar();
            string local = reader.ReadDotAtom(bracketed ? "@>" : "@,;<>");
            string domain = null;
            if (!reader.EOF && reader.Current == '@')
            {
                reader.ReadChar();
                domain = reader.ReadDotAtom(bracketed ? ">" : ",;<>");
            }
            if (bracketed && !reader.EOF && reader.Current == '>')
            {
                reader.ReadChar();
                reader.SkipCFWS();
            }
            else
            {
                // A comment after a bare address (its display name) is left for the caller.
                while (!reader.EOF && (reader.Current == ' ' || reader.Current == '\t' || reader.Current == '\r' || reader.Current == '\n'))
                    reader.ReadChar();
            }
            if (local.Length == 0 && domain == null)
                return bracketed ? Empty : null;
            return new AddrSpec(local, domain);
        }

        public void Encode(TextWriter writer, bool brackets)
        {
            if (brackets)
                writer.Write('<');
            writer.Write(ToString());
            if (brackets)
                writer.Write('>');
        }

        public override string ToString()
        {
            return domain == null ? localPart : localPart + "@" + domain;
        }
    }

    /// <summary>A phrase (display name): words joined with or without a space.</summary>
    internal class Phrase
    {
        private readonly StringBuilder text = new StringBuilder();

        public Phrase()
        {
        }

        public Phrase(string value)
        {
            text.Append(value);
        }

        public int Length
        {
            get { return text.Length; }
        }

        public void Add(Word word, bool space)
        {
            if (space && text.Length > 0)
                text.Append(' ');
            text.Append(word.ToString());
        }

        /// <summary>Reads the words up to the end or a special character.</summary>
        public static Phrase Parse(HeaderParser reader)
        {
            Phrase phrase = new Phrase();
            reader.SkipCFWS();
            while (!reader.EOF && (HeaderUtil.IsTokenCharacter(reader.Current) || reader.Current == '"' || reader.Current >= 128))
            {
                phrase.Add(reader.ReadToken(), true);
                reader.SkipCFWS();
            }
            return phrase;
        }

        public void Encode(TextWriter writer, bool quoteIfNeeded)
        {
            HeaderEncoder.Encode(writer, ToString(), !quoteIfNeeded, false, 76);
        }

        public override string ToString()
        {
            return text.ToString();
        }

        public static implicit operator string(Phrase phrase)
        {
            return phrase.ToString();
        }
    }

    /// <summary>Character classes, quoting and encoding helpers of the header code.</summary>
    internal static class HeaderUtil
    {
        private const string Specials = "()<>[]:;@\\,.\"";

        /// <summary>An RFC 5322 atext character.</summary>
        public static bool IsAtomCharacter(char ch)
        {
            return ch > ' ' && ch < 127 && Specials.IndexOf(ch) < 0;
        }

        /// <summary>A character that starts or continues a word: an atom character, a dot (dot-atoms read as one
        /// token) or the quote that opens a quoted string.</summary>
        public static bool IsTokenCharacter(char ch)
        {
            return IsAtomCharacter(ch) || ch == '.' || ch == '"';
        }

        public static string QuoteString(string value, char open, char close)
        {
            StringBuilder builder = new StringBuilder(value.Length + 2);
            builder.Append(open);
            foreach (char ch in value)
            {
                if (ch == '"' || ch == '\\')
                    builder.Append('\\');
                builder.Append(ch);
            }
            builder.Append(close);
            return builder.ToString();
        }

        /// <summary>The "Q" encoding of RFC 2047: printable ASCII but for '=', '?', '_' stays, a space becomes '_'.</summary>
        public static string QuotedPrintableEncode(byte[] data, int offset, int count)
        {
            StringBuilder builder = new StringBuilder(count * 3);
            for (int i = offset; i < offset + count; i++)
            {
                byte b = data[i];
                if (b == ' ')
                    builder.Append('_');
                else if (b > ' ' && b < 127 && b != '=' && b != '?' && b != '_' && b != '"')
                    builder.Append((char)b);
                else
                    builder.Append('=').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        public static int DecodeHexDigit(int ch)
        {
            if (ch >= '0' && ch <= '9')
                return ch - '0';
            if (ch >= 'A' && ch <= 'F')
                return ch - 'A' + 10;
            if (ch >= 'a' && ch <= 'f')
                return ch - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// The encoding to write the value in: the preferred one (or the fallback) when it holds every character,
        /// else UTF-8; the value's bytes in that encoding come back too.
        /// </summary>
        public static Encoding SelectEncoding(Encoding preferred, Encoding fallback, string value, out byte[] bytes)
        {
            foreach (Encoding candidate in new Encoding[] { preferred, fallback })
            {
                if (candidate == null)
                    continue;
                byte[] encoded = candidate.GetBytes(value);
                if (candidate.GetString(encoded) == value)
                {
                    bytes = encoded;
                    return candidate;
                }
            }
            bytes = Encoding.UTF8.GetBytes(value);
            return Encoding.UTF8;
        }

        /// <summary>Decodes the RFC 2047 encoded words of a header text (handed to MimeKit).</summary>
        public static string DecodeEncodedWords(string value)
        {
            return MimeKit.Utils.Rfc2047.DecodeText(Encoding.ASCII.GetBytes(value));
        }
    }

    /// <summary>A message identifier, "&lt;id@host&gt;".</summary>
    public class MessageIdentifier : IHeader
    {
        private readonly string id;

        /// <summary>A new unique identifier for this host.</summary>
        public MessageIdentifier()
            : this(Guid.NewGuid().ToString("N") + "@" + GetHostName())
        {
        }

        public MessageIdentifier(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            this.id = id.Trim().TrimStart('<').TrimEnd('>');
        }

        private static string GetHostName()
        {
            try
            {
                return System.Net.Dns.GetHostName();
            }
            catch (System.Net.Sockets.SocketException)
            {
                return "localhost";
            }
        }

        /// <summary>The identifier without its angle brackets.</summary>
        public string Id
        {
            get { return id; }
        }

        internal static IHeader Parse(HeaderParser reader, bool single)
        {
            reader.SkipCFWS();
            AddrSpec spec = AddrSpec.Parse(reader);
            return new MessageIdentifier(spec == null ? string.Empty : spec.ToString());
        }

        public void Encode(TextWriter writer)
        {
            writer.Write(ToString());
        }

        public IHeader Clone()
        {
            return new MessageIdentifier(id);
        }

        public override string ToString()
        {
            return "<" + id + ">";
        }
    }

    /// <summary>The base of header values that are lists of items of one type.</summary>
    public abstract class HeaderValueCollection : CollectionBase, IHeader
    {
        private readonly Type itemType;

        protected HeaderValueCollection(Type itemType)
        {
            this.itemType = itemType;
        }

        protected int Add(object item)
        {
            return List.Add(item);
        }

        protected void CopyTo(Array array, int index)
        {
            ((ICollection)List).CopyTo(array, index);
        }

        protected object this[int index]
        {
            get { return List[index]; }
            set { List[index] = value; }
        }

        protected override void OnValidate(object value)
        {
            if (value == null || !itemType.IsInstanceOfType(value))
                throw new ArgumentException("The value is not a " + itemType.Name + ".", "value");
        }

        public abstract void Encode(TextWriter writer);

        /// <summary>A shallow copy holding the same items.</summary>
        public IHeader Clone()
        {
            HeaderValueCollection copy = (HeaderValueCollection)Activator.CreateInstance(GetType(), true);
            foreach (object item in List)
                copy.List.Add(item);
            return copy;
        }
    }
}

namespace ComponentPro.Net.Mail
{
    /// <summary>The encodings of the header writer (written from HeaderTextWriter's calls).</summary>
    internal static class EncodingTools
    {
        /// <summary>Header text is written byte for byte (ISO-8859-1): non-ASCII text is encoded in words first.</summary>
        public static readonly System.Text.Encoding Default = System.Text.Encoding.GetEncoding(28591);
    }
}

// MailAddress and HeaderEncoder import the transfer-coding namespace; its streams (025's Util folder) rest on a
// ComponentPro.Mime core that no part holds and are not built, so the namespace is declared here.
namespace ComponentPro.Net.Mail.Util
{
}

// 025's enums import ComponentPro.Globalization, whose resource classes no part holds; the namespace is declared here.
namespace ComponentPro.Globalization
{
}
