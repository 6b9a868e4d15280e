/*
 * For tag node named "for" that stores an index variable name and the From and To bound
 * expressions as passed; it does not evaluate or order the bounds.
 */
using System;



internal sealed class ForStatement : TagElement
{
  readonly String indexVarName;
  readonly Expression from;
  readonly Expression to;
public ForStatement(int pos,int line,int column,String indexVarName,Expression from,Expression to) : base(pos,line,column,ElementType.For,"for")
 {
this.indexVarName = indexVarName;
this.from = from;
this.to = to;
}
public String IndexVarName
 {
    get { return this.indexVarName; }
    }
public Expression From
 {
    get { return this.from; }
    }
public Expression To
 {
    get { return this.to; }
    }
}
