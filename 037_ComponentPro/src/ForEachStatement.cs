using System;



/// <summary>
/// Statement node for a foreach loop. The loop variable, index variable and collection expression
/// are all fixed at construction.
/// </summary>
internal sealed class ForEachStatement : c_z
{
  readonly String varName;
  readonly String indexVarName;
  readonly c_y colExpression;
public ForEachStatement(int pos,int line,int column,String varName,String indexVarName,c_y exp) : base(pos,line,column,c_n.f,"foreach")
 {
this.varName = varName;
this.indexVarName = indexVarName;
colExpression = exp;
}
public String VarName
 {
    get { return this.varName; }
    }
public String IndexVarName
 {
    get { return this.indexVarName; }
    }
public c_y ColExpression
 {
    get { return this.colExpression; }
    }
}
