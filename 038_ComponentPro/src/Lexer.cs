/*
 * Splits template text into tokens on demand: each call to ScanToken skips whitespace and
 * comments, then returns one punctuation, header, identifier or end-of-content token, throwing
 * TemplateEngineException on any other character. All helpers share one cursor (position, line,
 * column) plus a token start mark, so tokens must be pulled in order from a single instance. The
 * settings supply the comment and end characters.
 */
using ComponentPro;

internal class Lexer {
    private const char EOF = '\0';
    private readonly string _content;
    private int _currentLine;
    private int _currentColumn;
    private int _length;
    private int _currentPos;
    /// <summary>
    /// Start of the token being built; CreateToken takes the text from here up to _currentPos.
    /// </summary>
    private int _startPos;

    protected string Content {
        get { return this._content; }
    }

    protected int CurrentLine {
        get { return this._currentLine; }
        set { this._currentLine = value; }
    }

    protected int CurrentColumn {
        get { return this._currentColumn; }
        set { this._currentColumn = value; }
    }

    protected int CurrentPos {
        get { return this._currentPos; }
        set { this._currentPos = value; }
    }

    private readonly TemplateEngineSettings _settings;

    internal TemplateEngineSettings Settings {
        get { return this._settings; }
    }

    public Lexer(TemplateEngineSettings settings, string content) {
        this._settings = settings;
        this._content = content;
        this.Initialize();
    }

    private void Initialize() {
        this._length = this._content.Length;
        this._currentPos = this._startPos = 0;
        this._currentLine = 1;
        this._currentColumn = 1;
    }

    /// <summary>
    /// Past the end this returns '\0', the same value as EOF, so callers stop without a bounds
    /// check. A literal '\0' in the content also ends scanning.
    /// </summary>
    private char Peek(int distance) {
        if (this._currentPos + distance >= this._length)
            return '\0';
        return this._content[this._currentPos + distance];
    }

    private void Advance() {
        this._currentPos++;
        this._currentColumn++;
    }

    /// <summary>
    /// Moves forward character by character, so each step also counts a column.
    /// </summary>
    private void Advance(int distance) {
        while (distance-- > 0) {
            this._currentPos++;
            this._currentColumn++;
        }
    }

    private void AdvanceLine() {
        this._currentLine++;
        this._currentColumn = 1;
    }

    /// <summary>
    /// The token's position, line and column are those of the cursor after the token's last
    /// character, not of its start.
    /// </summary>
    private Token CreateToken(TokenType type) {
        string value = _content.Substring(this._startPos, this._currentPos - this._startPos);
        return new Token(this._currentPos, this._currentLine, this._currentColumn, type, value);
    }

    /// <summary>
    /// Swallows a run of spaces, tabs and line breaks, counting lines. A "\r\n" pair counts as one
    /// line and a lone '\r' also counts as one.
    /// </summary>
    private void Indentation() {
        while (true) {
            char ch = this.Peek(0);
            switch (ch) {
            case ' ':
            case '\t':
                this.Advance();
                break;
            case '\r':
                this.Advance();
                if (this.Peek(0) == '\n')
                    this.Advance();

                this.AdvanceLine();
                break;
            case '\n':
                this.Advance();
                this.AdvanceLine();
                break;
            default:
                return;
            }
        }
    }

    private void StartToken() {
        this._startPos = this._currentPos;
    }

    /// <summary>
    /// Loops only to drop whitespace and comments; every other path returns a token or throws.
    /// </summary>
    protected Token ScanToken() {
        while (true) {
            this.StartToken();
            char ch = this.Peek(0);
            switch (ch) {
            case EOF:
                return this.CreateToken(TokenType.EndOfContent);
            case ' ':
            case '\t':
            case '\r':
            case '\n':
                this.Indentation();
                continue;
            case '{':
                char cNext = this.Peek(1);
                // "{#" becomes one two-character BeginHeader token.
                if (cNext == '#') {
                    this.Advance(2);
                    return this.CreateToken(TokenType.BeginHeader);
                }
                // A comment runs from '{' plus CommentChar to the next CommentChar followed by
                // EndChar; its text yields no token and scanning resumes after it.
                if (cNext == this.Settings.CommentChar) {
                    while (true) {
                        char cCurent = this.Peek(1);
                        char cSkipped = this.Peek(0);
                        // Peek(0) is the character being skipped and Peek(1) is the one after it,
                        // so the closing pair is found one position ahead.
                        if (cCurent == this.Settings.CommentChar && this.Peek(2) == this.Settings.EndChar) {
                            this.Advance();
                            // Counts a line at '\n', or at a '\r' not followed by '\n', so "\r\n"
                            // inside a comment adds only one line.
                            if (cSkipped == '\n' || (cSkipped == '\r' && cCurent != '\n'))
                                this.AdvanceLine();
                            this.Advance(2);
                            break;
                        }
                        // Reaching the end inside a comment throws, naming the missing closing
                        // pair.
                        if (cCurent == EOF)
                            throw new TemplateEngineException(this._currentPos, this._currentLine, this._currentColumn, TemplateEngineExceptionStatus.ParserExpectingAnotherToken, "EndOfContent", this.Settings.CommentChar.ToString() + this.Settings.EndChar.ToString() +" (EndComment)");

                        this.Advance();
                        if (cSkipped == '\n' || (cSkipped == '\r' && cCurent != '\n'))
                            this.AdvanceLine();
                    }
                    continue;
                }
                // Any other '{' is a one-character BeginContent token.
                this.Advance();
                return this.CreateToken(TokenType.BeginContent);
            case '}':
                this.Advance();
                return this.CreateToken(TokenType.EndContent);
            case '(':
                this.Advance();
                return this.CreateToken(TokenType.BeginParenthesis);
            case ')':
                this.Advance();
                return this.CreateToken(TokenType.EndParenthesis);
            case ':':
                this.Advance();
                return this.CreateToken(TokenType.Colon);
            case ';':
                this.Advance();
                return this.CreateToken(TokenType.SemiColon);
            case ',':
                this.Advance();
                return this.CreateToken(TokenType.Comma);
            default:
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || ch == '_')
                    return this.IdentifierToken();
                throw new TemplateEngineException(this._currentPos, this._currentLine, this._currentColumn, TemplateEngineExceptionStatus.ParserUnexpectedCharacter, ch);
            }
        }
    }

    /// <summary>
    /// Reads an identifier. ScanToken has already checked that the first character is a letter or
    /// underscore; digits are allowed only after it, so for "a1_b(" the token is "a1_b" and the
    /// cursor stops at '('.
    /// </summary>
    private Token IdentifierToken() {
        this.StartToken();
        this.Advance();
        while (true) {
            char ch = this.Peek(0);
            if ((ch <= '9' && ch >= '0' || ((ch <= 'Z' && ch >= 'A') || (ch <= 'z' && ch >= 'a') || ch == '_')))
                this.Advance();
            else
                break;
        }
        return this.CreateToken(TokenType.Identifier);
    }
}
