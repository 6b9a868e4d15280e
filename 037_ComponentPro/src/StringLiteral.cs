/*
 * Literal text node whose expression kind is RawData, not String, holding the text as given.
 */
using System;



internal sealed class StringLiteral : Expression
{
  readonly String data;
public StringLiteral(int pos,int line,int column,String data) : base(pos,line,column,ExpressionKind.RawData)
 {
this.data = data;
}
public String Data
 {
    get { return this.data; }
    }
}
