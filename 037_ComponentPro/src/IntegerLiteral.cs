/// <summary>
/// Integer literal node tagged ExpressionKind.Integer, holding a 32-bit int fixed at construction.
/// </summary>
internal sealed class IntegerLiteral : Expression
{
  readonly int value;
public IntegerLiteral(int pos,int line,int column,int value) : base(pos,line,column,ExpressionKind.Integer)
 {
this.value = value;
}
public int Value
 {
    get { return this.value; }
    }
}
