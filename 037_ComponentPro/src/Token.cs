/*
 * Immutable token from the lexer: source offset, line, column, token type and text. The parser
 * reads the position fields when building errors, and ToString joins text and type.
 */
using System;



internal sealed class Token
{
  readonly int position;
  readonly int line;
  readonly int column;
  readonly String data;
  readonly TokenType type_;
public Token(int position,int line,int column,TokenType tokenType,String data)
 {
this.type_ = tokenType;
this.data = data;
this.column = column;
this.line = line;
this.position = position;
}
public int Position
 {
    get { return this.position; }
    }
public int Line
 {
    get { return this.line; }
    }
public int Column
 {
    get { return this.column; }
    }
public String Data
 {
    get { return this.data; }
    }
public TokenType TokenType
 {
    get { return this.type_; }
    }
/// <summary>
/// For data "foo" of type Identifier this yields "foo(Identifier)"; null data gives "(Identifier)".
/// </summary>
public override String ToString()
 {
    return this.data + "(" + this.type_ + ")";
    }
}
