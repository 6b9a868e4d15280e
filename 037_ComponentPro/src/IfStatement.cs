/// <summary>
/// If node. The condition is fixed, but falseCase and lastIf can still be set after construction.
/// Both start null, which means no else branch is attached.
/// </summary>
internal sealed class IfStatement : c_z
{
  readonly c_y condition;
c_z falseCase;
IfStatement lastIf;
public IfStatement(int pos,int line,int column,c_y cond) : base(pos,line,column,c_n.c,"if")
 {
condition = cond;
falseCase = null;
lastIf = null;
}
public c_z FalseCase
 {
    get { return this.falseCase; }
    set { this.falseCase = value; }
    }
public IfStatement LastIf
 {
    get { return this.lastIf; }
    set { this.lastIf = value; }
    }
public c_y Condition
 {
    get { return this.condition; }
    }
}
