using System;


using ComponentPro;


/// <summary>
/// Splits template source into tokens. Line and column are 1-based, and position is a 0-based index
/// into content.
/// </summary>
internal class Lexer
{
  const char EndOfContentChar = '\0';
  readonly String content;
  int currentLine;
  int currentColumn;
  int length;
  int position;
  readonly TemplateEngineSettings settings;
  int tokenStart;
[global::System.Runtime.CompilerServices.SpecialName]
protected String get_Content()
 {
    return this.content;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected internal int get_CurrentLine(
)
 {
    return this.currentLine;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected void set_CurrentLine(int value)
 {
    this.currentLine = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected internal int get_CurrentColumn(
)
 {
    return this.currentColumn;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected void set_CurrentColumn(int value)
 {
    this.currentColumn = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected int get_CurrentPos(
)
 {
    return this.position;
    }
[global::System.Runtime.CompilerServices.SpecialName]
protected void set_CurrentPos(int value)
 {
    this.position = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
internal TemplateEngineSettings get_Settings(
)
 {
    return this.settings;
    }
public Lexer(TemplateEngineSettings settings,String content)
 {
this.settings = settings;
this.content = content;
Reset();
}
private void Reset()
 {
    this.length = this.content.Length;
    this.position = this.tokenStart = 0;
    this.currentLine = 1;
    this.currentColumn = 1;
}
private char Peek(int delta)
 {
    // Reading at or past the end yields '\0', the end marker, so lookahead never runs off the
    // string.
    if (this.position + delta >= this.length) { 
        return '\u0000';
    }
    return this.content[this.position + delta];
}
/// <summary>
/// Moves only along the line. Callers must call NewLine after a line break.
/// </summary>
private void Advance()
 {
    this.position++;
    this.currentColumn++;
}
private void Advance(int count)
 {
    while (count-- > 0) { 
        this.position++;
        this.currentColumn++;
    }
}
private void NewLine()
 {
    this.currentLine++;
    this.currentColumn = 1;
}
private Token CreateToken(TokenType tokenType)
 {
    var token = this.content.Substring(this.tokenStart,this.position - this.tokenStart);
    // The token's text runs from tokenStart to position, and the recorded location is the end.
    return new Token(this.position,this.currentLine,this.currentColumn,tokenType,token);
}
private void SkipWhitespace()
 {
    while (true) {
        switch (Peek(0))
         {
            case ' ':
            case '\t':
            Advance();
            break;
            case '\n':
            Advance();
            NewLine();
            break;
            // "\r\n" counts as one line break, and a lone '\r' also counts as one.
            case '\r':
            Advance();
            if (Peek(0) == '\n') { 
                Advance();
            }
            NewLine();
            break;
            default:
            return 
;
        }
    }
}
private void MarkTokenStart()
 {
    this.tokenStart = this.position;
}
protected Token NextToken()
 {
    while (true) {
        MarkTokenStart();
        var c = Peek(0);
        switch (c)
         {
            case '{':
            char cn = Peek(1);
            // "{#" opens a template body.
            if (cn == '#') { 
                Advance(2);
                return CreateToken(TokenType.cp);
            }
            if (cn == get_Settings().CommentChar) { 
                while (true) {
                    var cnn = Peek(1);
                    var skipped = Peek(0);
                    // Offsets are relative to position. When the pair is found at p+1 and p+2,
                    // stepping 3 lands just past EndChar. Line breaks inside count as lines.
                    if (cnn == get_Settings().CommentChar && Peek(2) == get_Settings().EndChar) { 
                        Advance();
                        if (skipped == '\n' || (skipped == '\r' && cnn != '\n')) NewLine();
                        Advance(2);
                        break;
                    }
                    // Hitting '\0' before the closing pair means the comment is unterminated.
                    if (cnn == '\u0000') { 
                        throw new TemplateEngineException(this.position,this.currentLine,this.currentColumn,TemplateEngineExceptionStatus.TokenExpected, 
                        new String[] { "EndOfContent", get_Settings().CommentChar + "" + get_Settings().EndChar + " (EndComment)" });
                    }
                    Advance();
                    if (skipped == '\n' || (skipped == '\r' && cnn != '\n')) NewLine();
                }
                // A comment yields no token, so lexing restarts at the next character.
                continue;
            }
            // A plain '{'.
            Advance();
            return CreateToken(TokenType.cn);
            case '}':
            Advance();
            return CreateToken(TokenType.co);
            case '(':
            Advance();
            return CreateToken(TokenType.LeftParen);
            case ')':
            Advance();
            return CreateToken(TokenType.RightParen);
            case ':':
            Advance();
            return CreateToken(TokenType.Colon);
            case ';':
            Advance();
            return CreateToken(TokenType.Semicolon);
            case ',':
            Advance();
            return CreateToken(TokenType.Comma);
            // No Advance here, so every later call keeps returning the end token.
            case '\u0000':
            return CreateToken(TokenType.EndOfContent);
            
            case ' ':
            case '\t':
            case '\n':
            case '\r':
            SkipWhitespace();
            continue;
        }
        // Identifiers must start with an ASCII letter or '_'. Any other character, digits
        // included, throws InvalidChar.
        if (('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || c == '_') { 
            return ReadIdentifier();
        }
        throw new TemplateEngineException(this.position,this.currentLine,this.currentColumn,TemplateEngineExceptionStatus.InvalidChar, 
        new Object[]{ c});
    }
}
private Token ReadIdentifier()
 {
    MarkTokenStart();
    Advance();
    while (true) {
        var c = Peek(0);
        // After the first character, ASCII digits are also allowed.
        if (('0' <= c && c <= '9') || ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z') || c == '_') { 
            Advance();
            continue 
;
        }
        break;
    }
    return CreateToken(TokenType.Identifier);
}
}
