/*
 * Provides a cursor over an in-memory string that hands out lines, words, single characters,
 * fixed-length runs and runs up to a delimiter, plus static helpers for counting characters,
 * testing for blank lines and measuring indentation. Every reading method shares the one position
 * field and moves it forward. The peek methods save that position, call the matching read and then
 * restore it. After Close the text is null, so any member that touches the text throws.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

internal class TextScanner
{
    public const char Space = ' ';
    public const char Tab = '\t';

    public static readonly char[] WhitespaceChars = { Space, Tab };

    private const RegexOptions BlankLineOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled;
    private const string BlankLinePattern = @"^[ \t]+$";
    /// <summary>
    /// Matches one or more spaces or tabs and nothing else, so an empty string is not blank; since
    /// $ also matches before a final \n, "  \n" counts as blank.
    /// </summary>
    private static readonly Regex BlankLineRegex = new Regex(BlankLinePattern, BlankLineOptions);

    private string _text;
    private int _position;

    public TextScanner(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }

        _text = text;
    }

    public bool IsAtEnd
    {
        get { return _position == _text.Length; }
    }

    public int Length
    {
        get { return _text.Length; }
    }

    public int Position
    {
        get { return _position; }
        // The setter does no range check; reads expect a value from 0 to Length.
        set { _position = value; }
    }

    public static int CountOccurrences(string wholeText, char symbol)
    {
        if (wholeText == null)
        {
            throw new ArgumentNullException("wholeText");
        }

        int count = 0;
        int index = 0;
        // Example: "a,,b," with ',' finds indexes 1, 2 and 4, giving 3. After the last hit index
        // equals Length and the loop stops. An empty string makes IndexOf return -1 at once,
        // giving 0.
        do
        {
            index = wholeText.IndexOf(symbol, index);
            if (index == -1) { break; }
            count++;
            index++;
        }
        while (index != wholeText.Length);

        return count;
    }

    public static int CountOccurrences(string text, char[] symbols)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }
        if (symbols == null)
        {
            throw new ArgumentNullException("symbols");
        }

        int count = 0;
        // Each character counts once even if symbols lists it twice, because Contains stops at the
        // first hit; an empty symbols array gives 0.
        for (int index = 0, length = text.Length; index < length; index++)
        {
            char current = text[index];
            if (Contains(symbols, current)) { count++; }
        }
        return count;
    }

    public string ReadLine()
    {
        int index = _position;
        char current;
        string line, rest;
        // Returns the text before the first \r or \n and consumes the terminator, treating \r\n as
        // one. For "ab\r\ncd" from 0 this returns "ab" and leaves the position at 4.
        for (; index < Length; index++)
        {
            current = _text[index];
            switch (current)
            {
                case '\n':
                case '\r':
                    line = _text.Substring(_position, index - _position);
                    _position = index + 1;
                    if (current == '\r' && _position < Length && _text[_position] == '\n') { _position++; }
                    return line;
            }
        }
        // Trailing text without a terminator is returned as the last line. Null means nothing is
        // left, while an empty line between terminators gives "".
        if (index > _position)
        {
            rest = _text.Substring(_position, index - _position);
            _position = index;
            return rest;
        }
        return null;
    }

    public string PeekLine()
    {
        int saved = _position;
        string line = ReadLine();
        _position = saved;
        return line;
    }

    public string ReadWord()
    {
        int index = _position;
        char current;
        string line, word, rest;
        for (; index < Length; index++)
        {
            current = _text[index];
            switch (current)
            {
                case '\v':
                case '\f':
                    // This break only leaves the switch, so \v and \f are kept as ordinary word
                    // characters.
                    break;
                case '\n':
                case '\r':
                    line = _text.Substring(_position, index - _position);
                    _position = index + 1;
                    if (current == '\r' && _position < Length && _text[_position] == '\n') { _position++; }
                    return line;
                case ' ':
                case '\t':
                    // A word stops before a space or tab without consuming it, so the next call
                    // returns that single whitespace character as its own word: "a b" reads as
                    // "a", " ", "b".
                    if (index == _position)
                    {
                        index++;
                    }
                    word = _text.Substring(_position, index - _position);
                    _position = index;
                    return word;
            }
        }
        if (index > _position)
        {
            rest = _text.Substring(_position, index - _position);
            _position = index;
            return rest;
        }
        return null;
    }

    public string PeekWord()
    {
        int saved = _position;
        string word = ReadWord();
        _position = saved;
        return word;
    }

    public char Read()
    {
        char current = '\0';
        if (!IsAtEnd)
        {
            current = _text[_position];
            _position++;
        }
        return current;
    }

    public string Read(int count)
    {
        int read = 0;
        StringBuilder builder = new StringBuilder();
        // Stops early at the end of the text; a count of zero or less returns "".
        while (!IsAtEnd && read < count)
        {
            char current = Read();
            builder.Append(current);
            read++;
        }
        return builder.ToString();
    }

    public string ReadUntil(char symbol, bool includeSymbol)
    {
        StringBuilder builder = new StringBuilder();
        char current;
        while (!IsAtEnd)
        {
            current = Peek();
            // When includeSymbol is false the delimiter is left as the next character. If the
            // symbol never appears, everything up to the end is returned.
            if (current == symbol)
            {
                if (includeSymbol)
                {
                    Read();
                    builder.Append(current);
                }
                break;
            }
            else
            {
                builder.Append(current);
                Read();
            }
        }
        string result = builder.ToString();
        return result;
    }

    public char Peek()
    {
        // '\0' marks the end, which cannot be told apart from a real NUL character in the text.
        char current = '\0';
        if (!IsAtEnd)
        {
            current = _text[_position];
        }
        return current;
    }

    public void Close()
    {
        _text = null;
    }

    public string ReadToEnd()
    {
        string result;
        // At position 0 the whole string is returned without a copy; either way the position then
        // equals Length.
        if (_position == 0) { result = _text; }
        else { result = _text.Substring(_position, Length - _position); }
        _position = Length;
        return result;
    }

    internal static bool IsBlank(string value)
    {
        if (value == null) return false;
        try
        {
            bool matched = BlankLineRegex.Match(value).Success;
            return matched;
        }
        catch
        {
            // Any exception from matching is reported as not blank, and so is null.
            return false;
        }
    }

    internal static bool IsSpace(char value)
    {
        bool result = value == Space;
        return result;
    }

    internal static bool IsTab(char value)
    {
        bool result = value == Tab;
        return result;
    }

    internal static int CountIndent(string line, bool fromStart)
    {
        if (line == null)
        {
            throw new ArgumentNullException("line");
        }

        int count = 0;
        if (line.Length > 0)
        {
            int index, next;
            // Counts from the first character forward, or from the last backward, until a
            // character that is neither space nor tab. "\t  x " gives 3 from the start and 1 from
            // the end; an all-whitespace line gives its full length.
            for (index = fromStart ? 0 : line.Length - 1;
                index >= 0 && index < line.Length;
                index = next)
            {
                char current = line[index];
                if (!IsSpace(current) && !IsTab(current))
                {
                    break;
                }

                count++;
                next = fromStart ? index + 1 : index - 1;
            }
        }
        return count;
    }

    private static bool Contains(char[] array, char symbol)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }

        bool found = false;
        for (int index = 0; index < array.Length; index++)
        {
            if (array[index] == symbol)
            {
                found = true;
                break;
            }
        }
        return found;
    }
}
