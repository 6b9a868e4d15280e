/*
 * Foreach tag node named "foreach" that stores the loop variable name, an index variable name and
 * the collection expression exactly as passed, with no null checks.
 */
using System;



internal sealed class ForEachStatement : TagElement
{
  readonly String varName;
  readonly String indexVarName;
  readonly Expression colExpression;
public ForEachStatement(int pos,int line,int column,String varName,String indexVarName,Expression exp) : base(pos,line,column,ElementType.ForEach,"foreach")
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
public Expression ColExpression
 {
    get { return this.colExpression; }
    }
}
