/// <summary>
/// If tag node named "if" holding its condition; FalseCase and LastIf start null and stay writable
/// through their setters, unlike the condition, which is fixed at construction.
/// </summary>
internal sealed class IfStatement : TagElement
{
  readonly Expression condition;
TagElement falseCase;
IfStatement lastIf;
public IfStatement(int pos,int line,int column,Expression cond) : base(pos,line,column,ElementType.If,"if")
 {
condition = cond;
falseCase = null;
lastIf = null;
}
public TagElement FalseCase
 {
    get { return this.falseCase; }
    set { this.falseCase = value; }
    }
public IfStatement LastIf
 {
    get { return this.lastIf; }
    set { this.lastIf = value; }
    }
public Expression Condition
 {
    get { return this.condition; }
    }
}
