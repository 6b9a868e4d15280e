/*
 * Holds one e-mail address header value as a c_KX address part, an optional c_WX phrase and a
 * group flag. It is built either by parsing text through HeaderValueReader or from separate
 * address and display-name strings. ParseAddress scans the reader once, collecting words into a
 * phrase until it meets '<', '@', ',', ':' or a ';' after a colon, and the delimiter it meets
 * decides how the address and name are filled. The three fields are readonly and set only in
 * constructors, so Clone simply hands the same parts to a new instance. ToString and Encode render
 * the same three shapes from these fields: a group, a bare address, or a name with an angle
 * address.
 */
using System;
using System.IO;
using System.Text;

using ComponentPro;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Represents an RFC2822-compliant Internet e-mail address.
    /// </summary>
    public class MailAddress : IHeader
    {
        private readonly c_KX addressSpec;
        private readonly c_WX phrase;
        /// <summary>
        /// When true, addressSpec holds the whole group text, such as 'Team:;', and ToString and
        /// Encode ignore phrase.
        /// </summary>
        private readonly bool isGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailAddress"/> class from the specified string.
        /// </summary>
        public MailAddress(string address)
        {
            // Null or empty input skips parsing and uses c_KX.c_T3B with no phrase, so rendering
            // takes the no-name path.
            if (address == null || address.Length == 0)
            {
                this.addressSpec = c_KX.c_T3B;
                return;
            }

            ParseAddress(new HeaderValueReader(address), out this.addressSpec, out this.phrase, out this.isGroup);
        }

        internal bool IsGroup
        {
            get
            {
                return isGroup;
            }
        }

        internal bool IsEmpty
        {
            get
            {
                // Both conditions must hold, so a display name on its own keeps the address from
                // counting as empty.
                return this.phrase == null && this.addressSpec.c_C5D;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailAddress"/> class from the specified string address and string name.
        /// </summary>
        public MailAddress(string address, string displayName)
        {
            if (address == null || address.Length == 0)
            {
                this.addressSpec = c_KX.c_T3B;
            }
            else if (address.EndsWith(":;") || address.EndsWith(":"))
            {
                if (address.EndsWith(":"))
                {
                    address = address + ";";
                }

                this.addressSpec = new c_KX(address, null);
                this.isGroup = true;
            }
            else
            {
                // Any other text is parsed as an address. A null parse result falls back to c_T3B,
                // as in the empty case.
                this.addressSpec = c_KX.c_AMB(new HeaderValueReader(address));

                if (this.addressSpec == null)
                {
                    this.addressSpec = c_KX.c_T3B;
                }
            }

            // An empty display name is treated like no name, and phrase stays null.
            if (displayName != null && displayName.Length > 0)
            {
                this.phrase = new c_WX(displayName);
            }
        }

        /// <summary>
        /// Used by Clone to assemble an instance from existing parts without parsing again.
        /// </summary>
        private MailAddress(c_KX addressSpec, c_WX phrase, bool isGroup)
        {
            this.addressSpec = addressSpec;
            this.phrase = phrase;
            this.isGroup = isGroup;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.String"/> to <see cref="ComponentPro.Net.Mail.MailAddress"/>.
        /// </summary>
        public static implicit operator MailAddress(string address)
        {
            // The constructor accepts null as an empty address, but this conversion rejects it. An
            // empty string still converts.
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            return new MailAddress(address);
        }

        /// <summary>
        /// Returns a clone of the current <see cref="MailAddress"/> instance.
        /// </summary>
        public IHeader Clone()
        {
            return new MailAddress(this.addressSpec, this.phrase, this.isGroup);
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A missing phrase is reported as an empty string, never null.
                if (phrase == null)
                {
                    return "";
                }

                return phrase.ToString();
            }
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address
        {
            get
            {
                return addressSpec.ToString();
            }
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        public string User
        {
            get
            {
                // A null c_VWH is reported as an empty string, and Host does the same with c_U4.
                if (addressSpec.c_VWH == null)
                {
                    return "";
                }

                return addressSpec.c_VWH;
            }
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        public string Host
        {
            get
            {
                if (addressSpec.c_U4 == null)
                {
                    return "";
                }

                return addressSpec.c_U4;
            }
        }

        internal c_KX AddressSpec
        {
            get
            {
                return addressSpec;
            }
        }

        /// <summary>
        /// Quotes the whole value through c_MY.c_XWH at the first ASCII character, other than a
        /// space, that c_MY.c_WWH rejects. Spaces and characters above 127 alone never cause
        /// quoting, and an empty value is returned unchanged.
        /// </summary>
        private static string QuoteIfNeeded(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c <= 127 && c != ' ' && !c_MY.c_WWH(c))
                {
                    return c_MY.c_XWH(value, '\"', '\"');
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the string representation of this <see cref="MailAddress"/> instance.
        /// </summary>
        public override string ToString()
        {
            // A group is written as its stored text, for example 'Team:;', and any display name is
            // dropped.
            if (this.isGroup)
            {
                return this.addressSpec.ToString();
            }

            // With no name, an address part whose c_C5D is set renders as '<>'. Otherwise it
            // renders as the bare address without angle brackets.
            if (this.phrase == null)
            {
                if (this.addressSpec.c_C5D)
                {
                    return "<>";
                }

                return this.addressSpec.ToString();
            }

            StringBuilder builder = new StringBuilder();
            builder.Append(QuoteIfNeeded(this.phrase.ToString()));

            // The bracketed address follows the name only when c_C5D is false, so a name-only
            // value renders as just the name, quoted if needed.
            if (!this.addressSpec.c_C5D)
            {
                builder.Append(" <");
                builder.Append(this.addressSpec.ToString());
                builder.Append('>');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Encodes the header and writes it to the specified <see cref="System.IO.TextWriter"/>.
        /// </summary>
        public void Encode(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Mirrors the three cases of ToString. The flag passed to c_VOD is false only for
            // groups.
            if (this.isGroup)
            {
                this.addressSpec.c_VOD(writer, false);
                return;
            }

            if (this.phrase == null)
            {
                this.addressSpec.c_VOD(writer, true);
                return;
            }

            this.phrase.Encode(writer, true);

            // When c_C5D is false, c_NX.c_LVH is written between the encoded phrase and the
            // address. Otherwise only the phrase is emitted.
            if (!this.addressSpec.c_C5D)
            {
                c_NX.c_LVH(writer);
                this.addressSpec.c_VOD(writer, true);
            }
        }

        /// <summary>
        /// Reads one address starting at the reader's position and leaves the reader past what it
        /// used, so a caller can read the next entry. Every return path assigns all outputs.
        /// address falls back to c_KX.c_T3B, and displayName stays null unless a non-empty phrase
        /// was collected.
        /// </summary>
        private static void ParseAddress(HeaderValueReader reader, out c_KX address, out c_WX displayName, out bool group)
        {
            int tokenStart;
            c_DY dNewPhrase;
            string comment;

            displayName = null;
            group = false;

            c_WX phrase = new c_WX();
            // lastPhrase is set only once a ':' has been seen, and that is what lets a later ';'
            // close a group.
            c_WX lastPhrase = null;

            reader.SkipSeparators();
            int startPosition = reader.Position;
            // End position of the previous token. A token starting exactly there is joined without
            // a space, and any gap inserts one.
            int lastPhraseTokenEnd = 0;

            while (!reader.EndOfValue)
            {
                // An angle address ends parsing, and the words read so far become the name. For
                // example, 'Jo <j@h>' takes 'Jo' as the name and parses '<j@h>'.
                if (reader.CurrentChar == '<')
                {
                    address = c_KX.c_AMB(reader);

                    if (address == null)
                    {
                        address = c_KX.c_T3B;
                    }

                    if (phrase.c_OKB > 0)
                    {
                        displayName = phrase;
                    }
                    return;
                }
                else if (reader.CurrentChar == '@')
                {
                    // An '@' means the text is an addr-spec, which is re-read from the start after
                    // the loop.
                    break;
                }
                else if (reader.CurrentChar == ';' && lastPhrase != null)
                {
                    string addressPart = lastPhrase.ToString();

                    address = c_KX.c_T3B;

                    if (addressPart.Length > 0)
                    {
                        address = new c_KX(lastPhrase.ToString() + ":;", null);
                        group = true;
                    }

                    return;
                }
                else if (reader.CurrentChar == ',')
                {
                    reader.SkipSeparators(',');

                    address = c_KX.c_T3B;

                    if (phrase.c_OKB > 0)
                    {
                        displayName = phrase;
                    }
                    return;
                }
                else if (reader.CurrentChar == ':')
                {
                    reader.SkipSeparators(':');

                    lastPhrase = phrase;
                    phrase = new c_WX();
                }
                else
                {
                    tokenStart = reader.Position;

                    // An ASCII character that c_MY.c_M0H rejects is taken as a single character
                    // and joined as text. Anything else is read by ReadWord and added with c_TNB,
                    // whose flag is true when a gap preceded it.
                    if (!c_MY.c_M0H(reader.CurrentChar) && reader.CurrentChar < 128)
                    {
                        if (phrase.c_OKB == 0)
                        {
                            phrase = new c_WX(reader.ReadChar().ToString());
                        }
                        else if (lastPhraseTokenEnd != tokenStart)
                        {
                            phrase = new c_WX(phrase.ToString() + ' ' + reader.ReadChar());
                        }
                        else
                        {
                            phrase = new c_WX(phrase.ToString() + reader.ReadChar());
                        }
                    }
                    else
                    {
                        dNewPhrase = reader.ReadWord();

                        if (lastPhraseTokenEnd != tokenStart)
                        {
                            phrase.c_TNB(dNewPhrase, true);
                        }
                        else
                        {
                            phrase.c_TNB(dNewPhrase, false);
                        }
                    }

                    // Recorded before separators are skipped, so the next token's start can be
                    // compared against it.
                    lastPhraseTokenEnd = reader.Position;
                    reader.SkipSeparators();
                }
            }

            // Reaching the end means no delimiter was met. The address is left to the c_T3B
            // fallback below, and the words become the name.
            if (reader.EndOfValue)
            {
                address = null;
            }
            else
            {
                // The words are discarded and the reader rewinds to where the value began, so
                // c_KX.c_AMB parses the whole addr-spec, for example 'j@h'.
                phrase = new c_WX();

                reader.Position = startPosition;
                address = c_KX.c_AMB(reader);

                if (!reader.EndOfValue)
                {
                    // In 'j@h <k@h>', the first address becomes the phrase and the bracketed one
                    // the address. If the bracketed parse returns null, the first one is kept.
                    if (reader.CurrentChar == '<')
                    {
                        c_KX dElement = c_KX.c_AMB(reader);

                        if (dElement != null)
                        {
                            if (address != null)
                            {
                                phrase = new c_WX(address.ToString());
                            }

                            address = dElement;
                        }
                    }
                    else if (reader.CurrentChar == '(')
                    {
                        comment = reader.ReadComment();

                        comment = comment.Trim(new char[] { ' ', '(', ')' });

                        phrase.c_TNB(c_FY.c_AMB(new c_EY(comment)), true);
                    }
                }
            }

            if (address == null)
            {
                address = c_KX.c_T3B;
            }

            if (phrase.c_OKB > 0)
            {
                displayName = phrase;
            }
        }

        /// <summary>
        /// Lets a caller parse consecutive addresses from one shared reader, with each instance
        /// consuming its own part.
        /// </summary>
        internal MailAddress(HeaderValueReader reader)
        {
            ParseAddress(reader, out this.addressSpec, out this.phrase, out this.isGroup);
        }

        internal static IHeader Parse(HeaderValueReader reader)
        {
            return new MailAddress(reader);
        }
    }
}
