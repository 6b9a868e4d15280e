/// <summary>
/// While tag node named "while" holding its loop condition, fixed at construction.
/// </summary>
internal sealed class WhileStatement : TagElement
{
  readonly Expression condition;
public WhileStatement(int pos,int line,int column,Expression cond) : base(pos,line,column,ElementType.While,"while")
 {
condition = cond;
}
public Expression Condition
 {
    get { return this.condition; }
    }
}
