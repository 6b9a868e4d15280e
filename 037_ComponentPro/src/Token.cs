using System;



/// <summary>
/// Lexer token. Position, line and column record where the lexer stood after reading the token,
/// which is just past its last character, not at its start.
/// </summary>
internal sealed class Token
{
  readonly int position;
  readonly int line;
  readonly int column;
  readonly String data;
  readonly c_m type_;
public Token(int position,int line,int column,c_m tokenType,String data)
 {
this.type_ = tokenType;
this.data = data;
this.column = column;
this.line = line;
this.position = position;
}
[global::System.Runtime.CompilerServices.SpecialName]
public int get_Position(
)
 {
    return this.position;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public int get_Line(
)
 {
    return this.line;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public int get_Column(
)
 {
    return this.column;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public String get_Data(
)
 {
    return this.data;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public c_m get_TokenType(
)
 {
    return this.type_;
    }
/// <summary>
/// Debug text: the token's source text followed by its type name in parentheses.
/// </summary>
public override String ToString()
 {
    return this.data + "(" + this.type_ + ")";
    }
}
