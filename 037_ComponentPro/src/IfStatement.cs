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
[global::System.Runtime.CompilerServices.SpecialName]
public c_z get_FalseCase(
)
 {
    return this.falseCase;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public void set_FalseCase(c_z value)
 {
    this.falseCase = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public IfStatement get_LastIf(
)
 {
    return this.lastIf;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public void set_LastIf(IfStatement value)
 {
    this.lastIf = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public c_y get_Condition(
)
 {
    return this.condition;
    }
}
