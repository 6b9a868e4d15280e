/// <summary>
/// Literal node tagged ExpressionKind.Long, holding a 64-bit long fixed at construction.
/// </summary>
internal sealed class LongLiteral : Expression
{
  readonly long value;
public LongLiteral(int pos,int line,int column,long value) : base(pos,line,column,ExpressionKind.Long)
 {
this.value = value;
}
public long Value
 {
    get { return this.value; }
    }
}
