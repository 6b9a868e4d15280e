/*
 * A cursor over one header value, shared by the address and URL parsers. Each Read method usually
 * skips separators, consumes one syntactic element at the current position and advances past it,
 * and callers may save and restore Position to backtrack. Newlines are removed once at
 * construction, so every read works on the unfolded text while OriginalValue keeps the input.
 * CurrentChar and ReadChar throw through MimeException.c_NSH at the end, so loops test EndOfValue
 * first. The scan-ahead readers compute an end index before moving position.
 */
using System;
using System.Globalization;

using ComponentPro.Net.Mail;

internal class HeaderValueReader
{
    private readonly string originalValue;
    /// <summary>
    /// Every '\n' is removed while '\r' and following whitespace remain, so 'a\r\n b' becomes 'a\r
    /// b'.
    /// </summary>
    private readonly string unfoldedValue;
    private int position;

    public char ReadChar()
    {
        if (EndOfValue)
        {
            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, "Header ends prematurely.");
        }

        char result = CurrentChar;

        position++;

        return result;
    }

    public bool EndOfValue
    {
        get
        {
            return position >= unfoldedValue.Length;
        }
    }

    public int Position
    {
        get
        {
            return position;
        }

        set
        {
            // There is no range check. Setting a value at or past the end makes EndOfValue true,
            // and ParseAddress uses this setter to rewind.
            position = value;
        }
    }

    public char CurrentChar
    {
        get
        {
            if (position < unfoldedValue.Length)
            {
                return unfoldedValue[position];
            }

            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, "Header ends prematurely.");
        }
    }

    public override string ToString()
    {
        return unfoldedValue;
    }

    public HeaderValueReader(string headerValue)
    {
        originalValue = headerValue;

        unfoldedValue = headerValue.Replace("\n", "");
    }

    public void SkipWhitespace()
    {
        while (!EndOfValue)
        {
            if (!c_MY.c_EZH(CurrentChar))
            {
                break;
            }

            ReadChar();
        }
    }

    /// <summary>
    /// Skips whitespace first and returns null if the next character is not '(', throwing if the
    /// value has ended. Otherwise it returns the whole comment, including its outer parentheses,
    /// and moves past it. Nesting is tracked, so '(a (b) c) x' yields '(a (b) c)'. An unclosed
    /// comment returns the rest of the value.
    /// </summary>
    public string ReadComment()
    {
        SkipWhitespace();

        if (CurrentChar != '(')
        {
            return null;
        }

        int index = position + 1;
        int dDepth = 1;
        bool escape = false;

        while (index < unfoldedValue.Length && (escape || dDepth > 0))
        {
            // A backslash makes the next character skipped, so '\)' leaves the depth unchanged.
            if (escape)
            {
                escape = false;
                index++;
                continue;
            }

            switch (unfoldedValue[index])
            {
                case '(':
                    dDepth++;
                    break;
                case ')':
                    if (dDepth > 0)
                    {
                        dDepth--;
                    }
                    break;
                case '\\':
                    escape = true;
                    break;
            }

            index++;
        }

        string result = unfoldedValue.Substring(position, index - position);

        position = index;

        return result;
    }

    /// <summary>
    /// Consumes whitespace accepted by c_MY.c_EZH, whole comments and any of the given characters,
    /// stopping at anything else. With no arguments, only whitespace and comments are skipped.
    /// </summary>
    public void SkipSeparators(params char[] separators)
    {
        while (!EndOfValue)
        {
            char current = CurrentChar;

            if (c_MY.c_EZH(current))
            {
                ReadChar();
            }
            else if (current == '(')
            {
                ReadComment();
            }
            else
            {
                bool dStop = false;

                for (int i = 0; i < separators.Length; i++)
                {
                    if (current == separators[i])
                    {
                        dStop = true;
                        break;
                    }
                }

                if (!dStop)
                {
                    break;
                }

                ReadChar();
            }
        }
    }

    public void ReadExpected(char expected)
    {
        SkipSeparators();

        if (EndOfValue)
        {
            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, string.Format(CultureInfo.InvariantCulture, "Header ends prematurely while character '{0}' was expected.", expected));
        }
        else if (CurrentChar != expected)
        {
            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, string.Format(CultureInfo.InvariantCulture, "Character '{0}' read instead of expected character '{1}'.", CurrentChar, expected));
        }

        ReadChar();
    }

    /// <summary>
    /// Leaves the expected character unread as the current character, or stops at the end. It never
    /// throws when the character is absent.
    /// </summary>
    public void SkipTo(char expected)
    {
        while (true)
        {
            SkipSeparators();

            if (EndOfValue)
            {
                break;
            }

            if (CurrentChar == expected)
            {
                break;
            }

            ReadChar();
        }
    }

    public c_GY ReadQuotedString()
    {
        SkipSeparators();

        string dString;

        // c_MY.c_MZH supplies the new position, or a negative value when no quoted string starts
        // here. The two messages then tell end of input apart from a wrong character.
        int index = c_MY.c_MZH(unfoldedValue, position, out dString);

        if (index < 0)
        {
            if (EndOfValue)
            {
                throw ComponentPro.Net.Mail.MimeException.c_NSH(position, string.Format(CultureInfo.InvariantCulture, "Header ends prematurely while character '{0}' was expected.", '\"'));
            }
            else
            {
                throw ComponentPro.Net.Mail.MimeException.c_NSH(position, string.Format(CultureInfo.InvariantCulture, "Character '{0}' read instead of expected character '{1}'.", CurrentChar, '\"'));
            }
        }

        position = index;

        return new c_GY(dString);
    }

    public c_EY ReadAtom()
    {
        SkipSeparators();

        // An atom may not start with '.'. Dots inside it and characters at or above 128 are
        // accepted.
        if (CurrentChar == '.')
        {
            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, "Header ends prematurely.");
        }

        int dIndex = position;
        while (dIndex < unfoldedValue.Length && (c_MY.c_WWH(unfoldedValue[dIndex]) || unfoldedValue[dIndex] == '.' || unfoldedValue[dIndex] >= 128))
        {
            dIndex++;
        }

        if (dIndex == position)
        {
            throw ComponentPro.Net.Mail.MimeException.c_NSH(position, "Invalid character.");
        }

        string dString = unfoldedValue.Substring(position, dIndex - position);

        position = dIndex;

        return new c_EY(dString);
    }

    /// <summary>
    /// Matches '=?charset?enc?text?=' exactly at position, without skipping anything first.
    /// Charset, encoding and text each need at least one character, and the text may hold only
    /// space, tab, '"' or characters c_WWH accepts. For '=?utf-8?Q?a?=', the '?' marks fall at 7, 9
    /// and 11, and position moves to 13. On failure it returns null and position is unchanged.
    /// </summary>
    public string ReadEncodedWord()
    {
        string s = unfoldedValue;

        int dFirst = s.IndexOf("=?", position);
        if (dFirst != position)
        {
            return null;
        }

        int dSecond = s.IndexOf('?', dFirst + 2);
        if (dSecond < (dFirst + 3) || dSecond == (s.Length - 1))
        {
            return null;
        }

        int dThird = s.IndexOf('?', dSecond + 2);
        if (dThird < (dSecond + 2) || dThird == (s.Length - 1))
        {
            return null;
        }

        int dLast = s.IndexOf("?=", dThird + 1);
        if (dLast < (dThird + 2))
        {
            return null;
        }

        for (int i = dThird + 1; i < dLast; i++)
        {
            char c = s[i];

            if (c != ' ' && c != '\t' && c != '\"' && !c_MY.c_WWH(c))
            {
                return null;
            }
        }

        dLast += 2;

        position = dLast;

        return s.Substring(dFirst, dLast - dFirst);
    }

    /// <summary>
    /// An '=' that does not start a valid encoded word falls through to the atom reader.
    /// </summary>
    public c_DY ReadWord()
    {
        SkipSeparators();

        if (CurrentChar == '=')
        {
            string dEncodedValue = ReadEncodedWord();

            if (dEncodedValue != null)
            {
                return new c_EY(dEncodedValue);
            }
        }

        if (CurrentChar == '\"')
        {
            return ReadQuotedString();
        }

        return ReadAtom();
    }

    public string OriginalValue
    {
        get
        {
            return originalValue;
        }
    }

    public string Value
    {
        get
        {
            return unfoldedValue;
        }
    }

    /// <summary>
    /// Reads printable ASCII up to a space or ';'. It can return an empty string without throwing.
    /// </summary>
    public string ReadToken()
    {
        SkipSeparators();

        int dIndex = position;

        while (dIndex < unfoldedValue.Length && (unfoldedValue[dIndex] > ' ' && unfoldedValue[dIndex] < 127 && unfoldedValue[dIndex] != ';'))
        {
            dIndex++;
        }

        string dString = unfoldedValue.Substring(position, dIndex - position);

        position = dIndex;

        return dString;
    }

    /// <summary>
    /// Does not skip separators first. Returns null, leaving position unchanged, when no matching
    /// character is present.
    /// </summary>
    public string ReadSpecials()
    {
        int dIndex = position;

        while (dIndex < unfoldedValue.Length && (unfoldedValue[dIndex] > '~' || c_MY.c_WZH(unfoldedValue[dIndex]) || unfoldedValue[dIndex] == '@'))
        {
            dIndex++;
        }

        if (dIndex == position)
        {
            return null;
        }

        string dString = unfoldedValue.Substring(position, dIndex - position);

        position = dIndex;

        return dString;
    }
}
