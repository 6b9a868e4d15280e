/// <summary>
/// Tag node named "set" that holds one expression, stored as passed and never replaced.
/// </summary>
internal sealed class SetStatement : TagElement
{
  readonly Expression expression;
public SetStatement(int pos,int line,int column,Expression expression) : base(pos,line,column,ElementType.Set,"set")
 {
this.expression = expression;
}
public Expression Expression
 {
    get { return this.expression; }
    }
}
