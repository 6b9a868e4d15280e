internal sealed class WhileStatement : c_z
{
  readonly c_y condition;
public WhileStatement(int pos,int line,int column,c_y cond) : base(pos,line,column,c_n.l,"while")
 {
condition = cond;
}
public c_y Condition
 {
    get { return this.condition; }
    }
}
