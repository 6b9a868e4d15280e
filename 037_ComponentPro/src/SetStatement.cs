/// <summary>
/// Set statement node wrapping one expression, fixed at construction.
/// </summary>
internal sealed class SetStatement : c_z
{
  readonly c_y expression;
public SetStatement(int pos,int line,int column,c_y expression) : base(pos,line,column,c_n.k,"set")
 {
this.expression = expression;
}
public c_y Expression
 {
    get { return this.expression; }
    }
}
