/*
 * Turns template source into tokens one at a time, using a stack of lexing states to decide how
 * the next chars are read: as plain text, as code inside tags, or as string-literal contents. Each
 * read of NextToken hands off to ReadTextToken, ReadCodeToken or ReadStringToken according to the
 * current state. Those readers push a state when they see an opening delimiter and pop it at the
 * matching closer, so the following read resumes in the enclosing mode. All readers share one
 * cursor (position, line, column) and a token-start mark, and CreateToken slices the source
 * between the two. SaveState and RestoreState let a subclass rewind the cursor.
 */
using ComponentPro.TemplateEngine;
using System;
using System.Collections.Generic;

namespace ComponentPro.TemplateEngine
{
    internal class Lexer
    {
        /// <summary>
        /// Peek returns this past the end; a '\0' inside the source reads the same way, so every
        /// end-of-input test also stops there.
        /// </summary>
        private const char EndOfInput = '\0';

        private readonly string source;

        /// <summary>
        /// 1-based cursor line; only NewLine raises it, so code that steps over a line break must
        /// call NewLine itself.
        /// </summary>
        int line;

        /// <summary>
        /// 1-based cursor column; every Advance adds one and NewLine sets it back to 1.
        /// </summary>
        int column;

        /// <summary>
        /// Cached source length, set by Reset and compared against by Peek.
        /// </summary>
        int length;

        /// <summary>
        /// Index of the next unread char in source.
        /// </summary>
        int position;

        /// <summary>
        /// Supplies the delimiter chars and the c_W2J/c_V2J replacement strings that every reader
        /// uses.
        /// </summary>
        private readonly TemplateEngineSettings settings;


        /// <summary>
        /// tokenStart, tokenLine and tokenColumn mark where the token being read began;
        /// MarkTokenStart sets all three together and CreateToken(kind) slices from tokenStart.
        /// </summary>
        int tokenStart;

        int tokenLine;

        int tokenColumn;

        /// <summary>
        /// Current lexing state; NextToken picks a reader from it.
        /// </summary>
        c_CJK state;

        /// <summary>
        /// States to return to: PushState saves the current state here before switching, and
        /// PopState restores the top one.
        /// </summary>
        Stack<c_CJK> states;

        protected string Source {
            get {
                return source;
            }
        }

        /// <summary>
        /// Cursor line rather than the start of the last token; the lexer's exceptions report this
        /// value.
        /// </summary>
        public int Line {
            get {
                return line;
            }
        }

        public int Column {
            get {
                return column;
            }
        }

        protected int Position {
            get {
                return position;
            }
        }

        internal TemplateEngineSettings Settings {
            get {
                return settings;
            }
        }

        /// <summary>
        /// Copies the cursor, the token-start mark and the current state into snapshot for
        /// RestoreState; the states stack is not part of the snapshot and stays as it is across a
        /// restore.
        /// </summary>
        protected void SaveState(out c_DJK snapshot) {
            snapshot = new c_DJK();
            snapshot.c_XKK = column;
            snapshot.c_WKK = line;
            snapshot.c_YKK = position;
            snapshot.c_CMK = state;
            snapshot.c_ZKK = tokenStart;
            snapshot.c_AMK = tokenLine;
            snapshot.c_BMK = tokenColumn;
        }

        /// <summary>
        /// Rewinds to a snapshot taken by SaveState, so the next NextToken read resumes from the
        /// saved position and state.
        /// </summary>
        protected void RestoreState(c_DJK snapshot) {
            column = snapshot.c_XKK;
            line = snapshot.c_WKK;
            position = snapshot.c_YKK;
            state = snapshot.c_CMK;
            tokenStart = snapshot.c_ZKK;
            tokenLine = snapshot.c_AMK;
            tokenColumn = snapshot.c_BMK;
        }

        /// <summary>
        /// source must not be null, because Reset reads its Length.
        /// </summary>
        public Lexer(TemplateEngineSettings settings, string source) {
            this.settings = settings;
            this.source = source;
            Reset();
        }

        void Reset() {
            length = source.Length;
            position = tokenStart = 0;
            tokenLine = line = 1;
            tokenColumn = column = 1;
            states = new Stack<c_CJK>();
            state = c_CJK.c_EJK;
            states.Push(state);
        }

        /// <summary>
        /// Looks ahead offset chars without moving; any index at or past length yields EndOfInput
        /// instead of throwing. Example: with source "ab" and position 1, Peek(0) is 'b' and
        /// Peek(1) is '\0'.
        /// </summary>
        char Peek(int offset) {
            if (position + offset >= length)
                return EndOfInput;
            return source[position + offset];
        }

        /// <summary>
        /// Consumes and returns one char. It indexes source directly, so callers use it only after
        /// a Peek has shown a char is there. It leaves line counts alone.
        /// </summary>
        char Advance() {
            char res = source[position++]; column++; return res;
        }

        /// <summary>
        /// Steps over count chars without reading them, so it cannot throw even past the end; Peek
        /// then yields EndOfInput.
        /// </summary>
        void Advance(int count) {
            while (count-- > 0) {
                position++;
                column++;
            }
        }
        /// <summary>
        /// Called after consuming a line-break char: moves to the next line and resets the column
        /// to 1.
        /// </summary>
        void NewLine() {
            line++;
            column = 1;
        }

        /// <summary>
        /// Builds a token from the slice tokenStart..position, stamped with the marked start line
        /// and column. For c_HJK, doubled quotes are first turned into single ones and then c_W2J
        /// is replaced by c_V2J; for c_EJK only the c_W2J replacement is done. Example: the c_HJK
        /// slice say ""hi"" becomes say "hi".
        /// </summary>
        Token CreateToken(c_FJK kind) {
            string text = source.Substring(tokenStart, position - tokenStart);
            if (kind == c_FJK.c_HJK)
                text = text.Replace("\"\"", "\"").Replace(settings.c_W2J, settings.c_V2J);
            else if (kind == c_FJK.c_EJK)
                text = text.Replace(settings.c_W2J, settings.c_V2J);
            return new Token(tokenStart, tokenLine, tokenColumn, kind, text);
        }

        /// <summary>
        /// Uses text built by the caller and stamps the token with the cursor at the time of the
        /// call, which is after the token rather than at its start.
        /// </summary>
        Token CreateToken(c_FJK kind, string text) {
            return new Token(position, line, column, kind, text);
        }

        /// <summary>
        /// Consumes spaces, tabs and line breaks, counting each \n, each lone \r and each \r\n pair
        /// as one line; it stops at the first other char, including EndOfInput.
        /// </summary>
        void SkipWhitespace() {
            while (true) {
                switch (Peek(0)) {
                case '\t':
                case ' ':
                    Advance();
                    continue;
                case '\n':
                    Advance();
                    NewLine();
                    continue;
                case '\r':
                    Advance();
                    if (Peek(0) == '\n') Advance();
                    NewLine();
                    continue;
                default:
                    return;
                }
            }
        }

        /// <summary>
        /// Records the cursor as the start of the next token; readers call it on entry and again
        /// after skipping whitespace or comments, so the skipped chars stay out of the slice.
        /// </summary>
        void MarkTokenStart() {
            tokenColumn = column;
            tokenLine = line;
            tokenStart = position;
        }

        /// <summary>
        /// Each get consumes input, so reading the property twice yields two tokens. A state with
        /// no reader throws UnknownToken carrying the state name.
        /// </summary>
        protected Token NextToken
        {
            get
            {
                switch (state) {
                case c_CJK.c_QMA:
                case c_CJK.c_MKK:
                case c_CJK.c_BGK:
                    return ReadCodeToken();
                case c_CJK.c_EJK:
                    return ReadTextToken();
                case c_CJK.c_QOF:
                    return ReadStringToken();
                default:
                    throw new TemplateEngineException(this.Position, this.Line, this.Column,
                                                      TemplateEngineExceptionStatus.UnknownToken, new object[] {
                                                          state.ToString()
                                                      });
                }
            }
        }

        /// <summary>
        /// Switches to next and keeps the current state to come back to; a PopState at the matching
        /// closer undoes it.
        /// </summary>
        void PushState(c_CJK next) {
            states.Push(state);
            state = next;
        }

        /// <summary>
        /// Returns to the state saved by the latest PushState; Stack.Pop throws
        /// InvalidOperationException on an empty stack.
        /// </summary>
        void PopState() {
            state = states.Pop();
        }

        /// <summary>
        /// Reads one token in a code state, skipping whitespace and comments first. The settings
        /// chars are tested before the operator switch, so they take priority over any operator
        /// char they equal. Operators take the longest match: for example '&lt;', '&lt;=',
        /// '&lt;&lt;' and '&lt;&lt;=' are four different kinds.
        /// </summary>
        Token ReadCodeToken() {
            MarkTokenStart();
            while (true) {
                char c = Peek(0);
                char closing, next;
                int escapeColumn, valueStart;
                string digits; uint code;
                // BeginEndExpressionChar ends whichever code state is current (c_QMA, c_MKK or
                // c_BGK) and pops back to the state that was active before it.
                if (c == settings.BeginEndExpressionChar) {
                    Advance();
                    PopState();
                    return CreateToken(c_FJK.c_OKK);
                } else if (c == settings.BeginChar) {
                    if (Peek(1) == settings.CommentChar) {
                        // Scans the comment; line breaks inside it count as lines.
                        while (true) {
                            // skipped is the char about to be consumed and c is the one after it.
                            // The comment ends when c is CommentChar followed by EndChar, so the
                            // opening CommentChar can itself close the comment when EndChar comes
                            // right after it.
                            c = Peek(1);
                            char skipped = Peek(0);
                            if (c == settings.CommentChar && Peek(2) == settings.EndChar) {
                                Advance();
                                // The char before the closing CommentChar is consumed here, so a
                                // line break in it is still counted before leaving the loop.
                                if (skipped == '\n' || (skipped == '\r' && c != '\n'))
                                    NewLine();
                                break;
                            }
                            // Running out of input before the closing pair throws
                            // ClosingTokenExpected at the current cursor.
                            if (c == EndOfInput)
                                throw new TemplateEngineException(this.Position, this.Line, this.Column,
                                                                  TemplateEngineExceptionStatus.ClosingTokenExpected, new object[] {
                                                                      "EndOfContent",
                                                                      settings.CommentChar.ToString() + settings.EndChar + " (EndComment)"
                                                                  });
                            Advance();
                            // Counts \n and a \r that is not followed by \n; in a \r\n pair only
                            // the \n adds the line.
                            if (skipped == '\n' || (skipped == '\r' && c != '\n'))
                                NewLine();
                        }
                        // Steps over the two closing chars, comment char and end char.
                        Advance(2);
                        // The comment yields no token: the start is marked again past it and
                        // scanning continues.
                        MarkTokenStart();
                        continue;
                    }
                    else {
                        // A BeginChar that is not followed by CommentChar pushes c_MKK and returns
                        // c_NKK; the matching EndChar later pops back.
                        Advance();
                        PushState(c_CJK.c_MKK);
                        return CreateToken(c_FJK.c_NKK);
                    }
                }
                else if (c == settings.EndChar) {
                    // EndChar closes only a c_MKK state; in c_QMA or c_BGK it throws
                    // UnexpectedToken.
                    if (state == c_CJK.c_MKK) {
                        Advance();
                        PopState();
                        return CreateToken(c_FJK.c_LKK);
                    }
                    else {
                        throw new TemplateEngineException(this.Position, this.Line, this.Column,
                                                          TemplateEngineExceptionStatus.UnexpectedToken, new object[] {
                                                              c
                                                          });
                    }
                }
                else {
                    switch (c) {
                    case EndOfInput:
                        // Returns c_LJK without popping, so any open states stay on the stack.
                        return CreateToken(c_FJK.c_LJK);
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        // Whitespace is skipped with line counting and the start is marked again,
                        // so no token is produced.
                        SkipWhitespace();
                        MarkTokenStart();
                        continue;
                    case '"':
                        // Switches to c_QOF, so the following reads go through ReadStringToken
                        // until it pops back at the closing quote.
                        Advance();
                        PushState(c_CJK.c_QOF);
                        return CreateToken(c_FJK.c_HKK);
                    case '\'':
                        // Escaped char literal: next is the char after the backslash, and the
                        // cursor moves past the quote, the backslash and that char.
                        if(Peek(1) == '\\') {
                            next = Peek(2);
                            Advance(3);
                            // Column of the escape letter; errors about the letter report this
                            // column, and hex errors report one column further, at the first
                            // digit.
                            escapeColumn = column - 1;
                            valueStart = position;
                            // Everything up to the next single quote is the escape value; reaching
                            // the end of input first throws TemplateUnexpectedEndOfFile.
                            while(position < length && source[position] != '\'')
                                Advance();
                            if(position == length) {
                                throw new TemplateEngineException(this.Position, this.Line, this.Column,
                                                                  TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile, new object[] {});
                            }
                            closing = Advance();
                            // Leaves out the closing quote that was just consumed. Example: '\x41'
                            // gives next 'x' and digits "41".
                            digits = source.Substring(valueStart, position - valueStart - 1);
                            // Only x and u are accepted, and both read hex: "41" becomes 65 ('A')
                            // and "20AC" becomes 8364.
                            if(next == 'x' || next == 'u') {
                                try {
                                    code = Convert.ToUInt32(digits, 16);
                                    // Values above 0xFFFF do not fit a char. This exception is
                                    // thrown inside the try, so the catch below wraps it, and it
                                    // surfaces as InvalidEscapeSequence at the same column as a
                                    // hex parse failure.
                                    if(code > ushort.MaxValue)
                                        throw new TemplateEngineException(this.Position, this.Line, escapeColumn + 1,
                                                                          TemplateEngineExceptionStatus.InvalidEscapeSequence, new object[] {
                                                                              digits
                                                                          });
                                    else
                                        next = (char) code;
                                }
                                catch(Exception ex)
                                {
                                    throw new TemplateEngineException(this.Position, this.Line, escapeColumn + 1, ex,
                                                                      TemplateEngineExceptionStatus.InvalidEscapeSequence, new object[] {
                                                                          digits
                                                                      });
                                }
                            }
                            else {
                                // Any other escape letter, such as n or t, throws
                                // UnsupportedEscapeSequenceCharacter, after the value up to the
                                // closing quote has already been consumed.
                                throw new TemplateEngineException(this.Position, this.Line, escapeColumn,
                                                                  TemplateEngineExceptionStatus.UnsupportedEscapeSequenceCharacter, new object[] {
                                                                      next
                                                                  });
                            }
                            // The token text is the decoded char, and the token is stamped after
                            // the closing quote.
                            return CreateToken(c_FJK.c_NBK, next.ToString());
                        }
                        else {
                            // Plain char literal: after stepping past the quote and one char,
                            // tokenStart moves to that char so the slice is exactly that one char
                            // ('a' gives text "a"). tokenLine and tokenColumn still point at the
                            // opening quote.
                            Advance(2);
                            tokenStart = position - 1;
                            Token token = CreateToken(c_FJK.c_NBK);
                            // The next char must be the closing quote; otherwise UnexpectedToken
                            // is thrown at its column, so a literal such as 'ab' is rejected.
                            if ((closing = Advance()) != '\'') {
                                throw new TemplateEngineException(this.Position, this.Line, this.Column - 1,
                                                                  TemplateEngineExceptionStatus.UnexpectedToken, new object[] {
                                                                      closing
                                                                  });
                            }
                            return token;
                        }
                    case '#':
                        Advance();
                        return CreateToken(c_FJK.c_T6J);
                    case '%':
                        // '%' followed by EndChar pops the state from any code state, returning
                        // c_YJK.
                        if ((next = Peek(1)) == settings.EndChar) {
                            Advance(2);
                            PopState();
                            return CreateToken(c_FJK.c_YJK);
                        }
                        else if (next == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_D5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_N6J);
                        }
                    case '&':
                        if ((next = Peek(1)) == '&') {
                            Advance(2);
                            return CreateToken(c_FJK.c_D6J);
                        }
                        else if (next == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_A5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_Q6J);
                        }
                    case '(':
                        Advance();
                        return CreateToken(c_FJK.c_TJK);
                    case ')':
                        Advance();
                        return CreateToken(c_FJK.c_UJK);
                    case '*':
                        if (Peek(1) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_E5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_VJK);
                        }
                    case '+':
                        if ((next = Peek(1)) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_G5J);
                        } else if (next == '+') {
                            Advance(2);
                            return CreateToken(c_FJK.c_X6J);
                        } else {
                            Advance();
                            return CreateToken(c_FJK.c_M6J);
                        }

                    case ',':
                        Advance();
                        return CreateToken(c_FJK.c_OJK);
                    case '-':
                        if ((next = Peek(1)) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_C5J);
                        } else if (next == '-') {
                            Advance(2);
                            return CreateToken(c_FJK.c_Y6J);
                        } else {
                            Advance();
                            return CreateToken(c_FJK.c_L6J);
                        }
                    case '.':
                        Advance();
                        return CreateToken(c_FJK.c_PJK);
                    case '/':
                        // '/' followed by EndChar also pops the state, returning c_XJK.
                        if ((next = Peek(1)) == settings.EndChar) {
                            Advance(2);
                            PopState();
                            return CreateToken(c_FJK.c_XJK);
                        }
                        else if (next == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_B5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_ENB);
                        }
                    case ':':
                        if (Peek(1) == ':') {
                            Advance(2);
                            return CreateToken(c_FJK.c_DKK);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_CKK);
                        }
                    case ';':
                        Advance();
                        return CreateToken(c_FJK.c_EKK);
                    // '<<=' is tested before '<<' so the longer operator wins; the '>' case below
                    // works the same way.
                    case '<':
                        if ((next = Peek(1)) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_K6J);
                        } else if (next == '<') {
                            if (Peek(2) == '=') {
                                Advance(3);
                                return CreateToken(c_FJK.c_J5J);
                            } else {
                                Advance(2);
                                return CreateToken(c_FJK.c_O6J);
                            }
                        } else {
                            Advance();
                            return  CreateToken(c_FJK.c_H6J);
                        }
                    case '=':
                        if (Peek(1) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_SJK);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_Y4J);
                        }
                    case '>':
                        if ((next = Peek(1)) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_J6J);
                        } else if (next == '>') {
                            if (Peek(2) == '=') {
                                Advance(3);
                                return CreateToken(c_FJK.c_H5J);
                            } else {
                                Advance(2);
                                return CreateToken(c_FJK.c_P6J);
                            }
                        } else {
                            Advance();
                            return CreateToken(c_FJK.c_G6J);
                        }
                    case '?':
                        Advance();
                        return CreateToken(c_FJK.c_BKK);
                    case '[':
                        Advance();
                        return CreateToken(c_FJK.c_QJK);
                    case ']':
                        Advance();
                        return CreateToken(c_FJK.c_RJK);
                    case '^':
                        if (Peek(1) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_K5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_S6J);
                        }
                    case '|':
                        if ((next = Peek(1)) == '|') {
                            Advance(2);
                            return CreateToken(c_FJK.c_A6J);
                        }
                        else if (next == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_F5J);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_R6J);
                        }
                    case '~':
                        Advance();
                        return CreateToken(c_FJK.c_AKK);
                    case '!':
                        if (Peek(1) == '=') {
                            Advance(2);
                            return CreateToken(c_FJK.c_ZJK);
                        }
                        else {
                            Advance();
                            return CreateToken(c_FJK.c_S7J);
                        }
                    default:
                        // Digits start a number and letters or underscore start an identifier.
                        // Only ASCII ranges are tested, so any other char, including a non-ASCII
                        // letter, throws UnexpectedToken.
                        if ('0' <= c && c <= '9')
                            return ReadNumber();
                        else if ('A' <= c && c <= 'Z' ||
                                 'a' <= c && c <= 'z' ||
                                 c == '_')
                            return ReadIdentifier();
                        else
                            throw new TemplateEngineException(this.Position, this.Line, this.Column,
                                                              TemplateEngineExceptionStatus.UnexpectedToken,
                                                              new object[] {
                                                                  c
                                                              });
                    }
                }
            }
        }

        /// <summary>
        /// Reads string-literal contents in state c_QOF and returns runs of text as c_HJK tokens. A
        /// doubled BeginEndExpressionChar or doubled quote stays in the text. A single one first
        /// flushes any pending text and becomes its own token on the next read: c_QKK pushes c_BGK
        /// so ReadCodeToken runs until BeginEndExpressionChar pops back here, and c_PKK pops at the
        /// closing quote. End of input gives c_LJK without an error.
        /// </summary>
        Token ReadStringToken() {
            MarkTokenStart();
            while (true) {
                char c = Peek(0);
                if (c == settings.BeginEndExpressionChar) {
                    if (Peek(1) == settings.BeginEndExpressionChar) {
                        Advance(2);
                    }
                    else if (tokenStart != position) {
                        return CreateToken(c_FJK.c_HJK);
                    }
                    else {
                        Advance();
                        PushState(c_CJK.c_BGK);
                        return CreateToken(c_FJK.c_QKK);
                    }
                }
                else {
                    switch (c) {
                    case EndOfInput:
                        return CreateToken(c_FJK.c_LJK);
                    case '\n':
                    case '\r':
                        // Line breaks are stepped over only to keep the line count; the slice
                        // still contains them, along with any spaces or tabs SkipWhitespace
                        // consumed after them.
                        SkipWhitespace();
                        break;
                    case '"':
                        if (Peek(1) == '"') {
                            Advance(2);
                        }
                        else if (tokenStart != position) {
                            return CreateToken(c_FJK.c_HJK);
                        }
                        else {
                            Advance();
                            PopState();
                            return CreateToken(c_FJK.c_PKK);
                        }
                        break;
                    default:
                        Advance();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads template text up to the next tag and returns it as one c_EJK token, or returns the
        /// tag opener itself when no text is pending. BeginEndExpressionChar enters c_BGK,
        /// BeginChar followed by '%' or '$' enters c_QMA with c_SKK or c_RKK, and BeginChar
        /// followed by CommentChar starts a comment that is cut out of the text. A doubled
        /// BeginEndExpressionChar and any other BeginChar stay in the text.
        /// </summary>
        Token ReadTextToken() {
            char c;
            // Holds text that came before removed comments; while it is empty, the token is a
            // plain slice of the source.
            System.Text.StringBuilder text =
                new System.Text.StringBuilder();
            MarkTokenStart();

            while (true) {
                c = Peek(0);
                if (c == settings.BeginEndExpressionChar) {
                    if (Peek(1) == settings.BeginEndExpressionChar) {
                        Advance(2);
                    }
                    else if (tokenStart != position || text.Length > 0) {
                        break;
                    }
                    else {
                        Advance();
                        PushState(c_CJK.c_BGK);
                        return CreateToken(c_FJK.c_QKK);
                    }
                }
                else if (c == settings.BeginChar) {
                    char next;
                    if ((next = Peek(1)) == '%') {
                        if (tokenStart != position || text.Length > 0) {
                            break;
                        }
                        else {
                            Advance(2);
                            PushState(c_CJK.c_QMA);
                            return CreateToken(c_FJK.c_SKK);
                        }
                    }
                    else if (next == '$') {
                        if (position != tokenStart || text.Length > 0) {
                            break;
                        }
                        else {
                            Advance(2);
                            PushState(c_CJK.c_QMA);
                            return CreateToken(c_FJK.c_RKK);
                        }
                    }
                    else if (next == settings.CommentChar) {
                        // The text before the comment is saved here because MarkTokenStart after
                        // the comment moves tokenStart past it.
                        text.Append(
                            source.Substring(tokenStart, position - tokenStart));
                        // Same scan as in ReadCodeToken: it ends at CommentChar followed by
                        // EndChar, counts line breaks, and throws ClosingTokenExpected at end of
                        // input.
                        while (true) {
                            next = Peek(1);
                            char skipped = Peek(0);
                            if (next == settings.CommentChar &&
                                Peek(2) == settings.EndChar) {
                                Advance();
                                if (skipped == '\n' || (skipped == '\r' && next != '\n'))
                                    NewLine();
                                break;
                            }
                            else if (next == EndOfInput) {
                                throw new TemplateEngineException(this.Position, this.Line,
                                                                  this.Column,
                                                                  TemplateEngineExceptionStatus.ClosingTokenExpected,
                                                                  new object[] {
                                                                      "EndOfContent",
                                                                      Settings.CommentChar.ToString() + Settings.EndChar + " (EndComment)"
                                                                  });
                            }
                            else {
                                Advance();
                                if (skipped == '\n' || (skipped == '\r' && next != '\n'))
                                    NewLine();
                            }
                        }
                        Advance(2);
                        // Restarts the slice after the comment: for text a, then a comment, then
                        // b, text holds "a" and the slice restarts at "b", giving "ab".
                        MarkTokenStart();
                    }
                    else {
                        Advance();
                    }
                }
                else if (c == EndOfInput) {
                    if (tokenStart != position || text.Length > 0) {
                        break;
                    }
                    else {
                        // c_LJK comes only when nothing is pending; otherwise the pending text is
                        // returned first and c_LJK on the next read.
                        return CreateToken(c_FJK.c_LJK);
                    }
                }
                else if (c == '\n' || c == '\r') {
                    // Line breaks go through SkipWhitespace for line counting; the skipped chars
                    // remain part of the source slice.
                    SkipWhitespace();
                }
                else {
                    Advance();
                }
            }
            // When a comment was removed the joined text is passed in, and the c_W2J replacement
            // is applied to it here as CreateToken would for plain text.
            if (text.Length > 0) {
                text.Append(source.Substring(tokenStart, position - tokenStart));
                // A token built this way is stamped with the cursor after the text, not at its
                // start.
                return CreateToken(c_FJK.c_EJK, text.ToString().Replace(settings.c_W2J, settings.c_V2J));
            }
            else {
                return CreateToken(c_FJK.c_EJK);
            }
        }

        /// <summary>
        /// Called on an ASCII letter or underscore. It consumes ASCII letters, digits and
        /// underscores and always returns the slice as c_Z5, with no keyword lookup.
        /// </summary>
        Token ReadIdentifier() {
            char c;

            MarkTokenStart();
            Advance();
            while (true) {
                c = Peek(0);
                if (c <= '9' && c >= '0' ||
                    c <= 'Z' && c >= 'A' ||
                    c <= 'z' && c >= 'a' ||
                    c == '_') {
                    Advance();
                }
                else {
                    return CreateToken(c_FJK.c_Z5);
                }
            }
        }

        /// <summary>
        /// Called on a digit. It reads further digits with at most one '.', 'L'/'l', 'f'/'F' or
        /// 'd'/'D', and records the literal type in kind: 0 plain, 1 f suffix, 2 dot or d suffix, 3
        /// L suffix.
        /// </summary>
        Token ReadNumber() {
            MarkTokenStart();

            Advance();
            int kind = 0;
            int start = tokenStart;
            // Number of chars dropped from the end for kind 2: 1 for a d suffix, set to 0 by a
            // dot, and raised back to 1 if a d follows the dot.
            int suffixLength = 1;
            char c;
            while (true) {
                c = Peek(0);
                if (c >= '0' && c <= '9') {
                    Advance();
                }
                else if ((c == 'L' || c == 'l') && kind == 0) {
                    kind = 3;
                    Advance();
                }
                else if (c == '.' && kind == 0) {
                    suffixLength = 0;
                    kind = 2;
                    Advance();
                }
                else if ((c == 'f' || c == 'F') &&
                         (kind == 2 || kind == 0)) {
                    kind = 1;
                    Advance();
                }
                else if ((c == 'd' || c == 'D') &&
                         (kind == 2 || kind == 0)) {
                    kind = 2;
                    Advance();
                    if (suffixLength == 0)
                        suffixLength = 1;
                }
                else {
                    break;
                }
            }
            // Traces: "12" gives c_QKA "12", stamped at its start; "12L" gives c_M7J "12"; "1.5f"
            // gives c_D7J "1.5"; "1.5" gives c_E7J "1.5" with suffixLength 0; "2d" gives c_E7J
            // "2". Every kind except 0 is stamped after the number.
            switch (kind) {
            case 3:
                return CreateToken(c_FJK.c_M7J, source.Substring(start, position - start - 1));
            case 0:
                return CreateToken(c_FJK.c_QKA);
            case 1:
                return CreateToken(c_FJK.c_D7J, source.Substring(start, position - start - 1));
            case 2:
            default:
                return CreateToken(c_FJK.c_E7J,
                             source.Substring(start, position - start - suffixLength));
            }
        }
    }
}
