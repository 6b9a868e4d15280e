internal sealed class WhileStatement : c_z
{
  readonly c_y condition;
public WhileStatement(int pos,int line,int column,c_y cond) : base(pos,line,column,c_n.l,"while")
 {
condition = cond;
}
[global::System.Runtime.CompilerServices.SpecialName]
public c_y get_Condition(
)
 {
    return this.condition;
    }
}
