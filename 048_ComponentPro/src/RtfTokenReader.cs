/*
 * Splits an RTF character stream into string tokens, one per NextToken call: control words and
 * escaped symbols, braces, line breaks, text runs and single characters. A one-character lookahead
 * links the calls. When ReadControlWord or ReadText stops on a delimiter it has already read, it
 * parks that character in pendingChar and clears readNext, so the next call starts from it.
 * TextMode switches ordinary characters from one token each to whole runs completed by
 * ReadPlainText. TableType and Owner are only stored for callers.
 */
using TableType = ComponentPro.Word.RtfTableType;

internal class RtfTokenReader
{
    #region Variables
    char openBrace = '{';
    char closeBrace = '}';
    char backslash = '\\';
    char space = ' ';
    char carriageReturn = '\r';
    char lineFeed = '\n';
    char semicolon = ';';

    TableType tableType;
    RtfCharacterBuffer reader;

    string token = null;

    /// <summary>
    /// False means the next NextToken call starts from pendingChar instead of reading. Every branch
    /// that consumes its last character sets it back to true.
    /// </summary>
    bool readNext = true;

    char pendingChar;
    int firstIndex;
    int secondIndex;
    bool textMode = false;

    ComponentPro.Word.RtfTokenKind owner;
    char currentChar;

    #endregion

    #region Constructor
    public RtfTokenReader(RtfCharacterBuffer reader)
    {
        this.reader = reader;
    }
    #endregion

    #region Properties
    public bool TextMode
    {
        get { return textMode; }
        set { textMode = value; }
    }

    public TableType TableType
    {
        get { return tableType; }
        set { tableType = value; }
    }

    public ComponentPro.Word.RtfTokenKind Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns the next token, replaying first any delimiter that ended the previous scan. For
    /// example, "\fs24 Hi" gives "\fs24", and then, outside text mode, " Hi" from ReadText.
    /// </summary>
    public string NextToken()
    {
        token = null;

        if (readNext)
        {
            currentChar = reader.ReadChar();
        }
        else
        {
            currentChar = pendingChar;
        }

        switch (currentChar)
        {
            case '\r':
            case '\n':
                readNext = true;
                token = currentChar.ToString();
                return token;
            case '\\':
                token = backslash.ToString();
                token = ReadControlWord(token);
                return token;
            // A space starts a text token, and ReadText decides how far it extends.
            case ' ':
                token = ' '.ToString();
                token = ReadText(token);
                return token;
            case '}':
                readNext = true;
                return currentChar.ToString();
            case '{':
                readNext = true;
                return currentChar.ToString();
        }

        // In text mode any other character starts a run completed by ReadPlainText; otherwise it
        // is a token on its own.
        if (TextMode)
        {
            token = currentChar.ToString() + reader.ReadPlainText();
            readNext = true;
            return token;
        }
        else
        {
            readNext = true;
            return currentChar.ToString();
        }
    }

    /// <summary>
    /// Called after a backslash. Builds the control word from the characters that follow and leaves
    /// the delimiter that ends it pending rather than consumed.
    /// </summary>
    string ReadControlWord(string token)
    {
        currentChar = reader.ReadChar();

        // Escaped symbols such as "\{" are complete after one character, so nothing is left
        // pending.
        if (currentChar == backslash || currentChar == openBrace ||
            currentChar == closeBrace)
        {
            readNext = true;
            return token + currentChar;
        }

        // A word of letters (and its numeric parameter) also ends at any other character, as "\u171?" or "\b0,".
        while (currentChar != ' ' && currentChar != closeBrace && currentChar != backslash &&
               currentChar != openBrace && currentChar != ';' && currentChar != carriageReturn &&
               currentChar != lineFeed &&
               (token.Length < 2 || !char.IsLetter(token[1]) || char.IsLetterOrDigit(currentChar) || currentChar == '-'))
        {
            // If the character after the backslash is not a letter, as in "\*", only the listed
            // delimiters end the token.
            token = token + currentChar;
            currentChar = reader.ReadChar();
        }

        // The ending character, such as the space in "\par ", becomes the first character of the
        // next token, so a delimiting space comes back as a separate token.
        pendingChar = currentChar;
        readNext = false;

        if (token == null)
        {
            return currentChar.ToString();
        }
        else
        {
            return token;
        }
    }

    /// <summary>
    /// Called after a space. Extends the space into a text token, or returns it alone.
    /// </summary>
    string ReadText(string token)
    {
        // In text mode a space is followed by the rest of the run from ReadPlainText unless the next
        // character starts a control word or is a brace.
        if (TextMode)
        {
            currentChar = reader.ReadChar();
            if (currentChar != backslash && currentChar != openBrace && currentChar != closeBrace)
            {
                token = currentChar.ToString();
                token = token + reader.ReadPlainText();
                readNext = true;
                return token;
            }
            else
            {
                // Returns just the space and keeps the backslash or brace for the next call.
                readNext = false;
                pendingChar = currentChar;
                return token;
            }
        }

        // Outside text mode the space and the characters after it are collected up to a backslash,
        // semicolon, brace or line break. For example, " Arial;" yields " Arial", and ";" comes
        // back as its own token on the next call.
        currentChar = reader.ReadChar();

        while (currentChar != backslash && currentChar != semicolon && currentChar != openBrace &&
               currentChar != closeBrace && currentChar != carriageReturn && currentChar != lineFeed)
        {
            token = token + currentChar;
            currentChar = reader.ReadChar();
        }

        // The stopping character is kept for the next call instead of being appended.
        pendingChar = currentChar;
        readNext = false;
        if (token == null)
        {
            if (pendingChar != backslash)
            {
                readNext = true;
            }
            return currentChar.ToString();
        }
        else
        {
            return token;
        }
    }
    #endregion
}
